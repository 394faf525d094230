/*
 * Stand-in for the TWAIN Data Source Manager (twain_32.dll) with one scanner source, and for
 * kernel32's GlobalLock, GlobalUnlock and GlobalFree over the DIB handles it hands out.
 * Built as libtwain_32.so and libkernel32.so (stubs/executar.sh); Mono finds them through
 * LD_LIBRARY_PATH. Its paper: the BMP files of the folder named by SELRAVEX_ALIMENTADOR, in name
 * order, one sheet for each enabled acquire. A sheet takes about a second: the first event one
 * second or more after MSG_ENABLEDS reports MSG_XFERREADY, or MSG_CLOSEDSREQ when no sheet is left.
 */
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

#pragma pack(push, 2)
typedef struct {
    uint32_t Id;
    uint16_t MajorNum, MinorNum, Language, Country;
    char Info[34];
    uint16_t ProtocolMajor, ProtocolMinor;
    uint32_t SupportedGroups;
    char Manufacturer[34], ProductFamily[34], ProductName[34];
} TW_IDENTITY;
typedef struct { void *pEvent; uint16_t TWMessage; } TW_EVENT;
typedef struct { uint16_t Count; uint32_t EOJ; } TW_PENDINGXFERS;
#pragma pack(pop)

enum { DG_CONTROL = 1, DG_IMAGE = 2 };
enum { DAT_EVENT = 2, DAT_IDENTITY = 3, DAT_PARENT = 4, DAT_PENDINGXFERS = 5, DAT_USERINTERFACE = 9,
       DAT_IMAGENATIVEXFER = 0x104 };
enum { MSG_GET = 1, MSG_GETDEFAULT = 3, MSG_XFERREADY = 0x101, MSG_CLOSEDSREQ = 0x102, MSG_OPENDSM = 0x301,
       MSG_CLOSEDSM = 0x302, MSG_OPENDS = 0x401, MSG_CLOSEDS = 0x402, MSG_USERSELECT = 0x403,
       MSG_DISABLEDS = 0x501, MSG_ENABLEDS = 0x502, MSG_PROCESSEVENT = 0x601, MSG_ENDXFER = 0x701 };
enum { TWRC_SUCCESS = 0, TWRC_FAILURE = 1, TWRC_DSEVENT = 4, TWRC_NOTDSEVENT = 5, TWRC_XFERDONE = 6 };

/* estado da folha na aquisição habilitada */
enum { AGUARDANDO, PRONTA, ENCERRADA };

static int dsm_aberto, fonte_aberta, habilitada, estado;
static double habilitada_em;
static char ultima[256];
static char folha[4096];
static char alimentador[4096];

static double agora(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec + t.tv_nsec / 1e9;
}

static void identidade(TW_IDENTITY *id)
{
    memset(id, 0, sizeof *id);
    id->Id = 2;
    id->MajorNum = 1;
    id->ProtocolMajor = 1;
    id->ProtocolMinor = 9;
    id->SupportedGroups = DG_CONTROL | DG_IMAGE;
    strcpy(id->Manufacturer, "SelraVex stubs");
    strcpy(id->ProductFamily, "Scanner");
    strcpy(id->ProductName, "Scanner stand-in");
}

/* toma a próxima folha do alimentador (nome seguinte à última tomada); 0 quando acabou */
static int proxima_folha(void)
{
    const char *pasta = getenv("SELRAVEX_ALIMENTADOR");
    struct dirent **nomes;
    int n, i, achou = 0;
    if (pasta == NULL || (n = scandir(pasta, &nomes, NULL, alphasort)) < 0)
        return 0;
    if (strcmp(pasta, alimentador) != 0) {
        /* outro alimentador: outra pilha de folhas */
        snprintf(alimentador, sizeof alimentador, "%s", pasta);
        ultima[0] = '\0';
    }
    for (i = 0; i < n; i++) {
        const char *nome = nomes[i]->d_name;
        size_t tam = strlen(nome);
        if (!achou && tam > 4 && strcasecmp(nome + tam - 4, ".bmp") == 0 && strcmp(nome, ultima) > 0) {
            snprintf(folha, sizeof folha, "%s/%s", pasta, nome);
            snprintf(ultima, sizeof ultima, "%s", nome);
            achou = 1;
        }
        free(nomes[i]);
    }
    free(nomes);
    return achou;
}

/* DIB da folha: o arquivo BMP sem o cabeçalho de arquivo de 14 bytes */
static void *ler_dib(void)
{
    FILE *f = fopen(folha, "rb");
    long tam;
    char *dib = NULL;
    if (f == NULL)
        return NULL;
    fseek(f, 0, SEEK_END);
    tam = ftell(f) - 14;
    if (tam > 0 && (dib = malloc(tam)) != NULL) {
        fseek(f, 14, SEEK_SET);
        if (fread(dib, 1, tam, f) != (size_t)tam) {
            free(dib);
            dib = NULL;
        }
    }
    fclose(f);
    return dib;
}

uint16_t DSM_Entry(TW_IDENTITY *origem, TW_IDENTITY *destino, uint32_t dg, uint16_t dat, uint16_t msg, void *dados)
{
    (void)destino;
    if (dg == DG_CONTROL && dat == DAT_PARENT) {
        dsm_aberto = msg == MSG_OPENDSM;
        if (dsm_aberto)
            origem->Id = 1;
        return TWRC_SUCCESS;
    }
    if (!dsm_aberto)
        return TWRC_FAILURE;
    if (dg == DG_CONTROL && dat == DAT_IDENTITY) {
        switch (msg) {
        case MSG_GETDEFAULT:
        case MSG_USERSELECT:
            identidade(dados);
            return TWRC_SUCCESS;
        case MSG_OPENDS:
            if (fonte_aberta)
                return TWRC_FAILURE;
            identidade(dados);
            fonte_aberta = 1;
            return TWRC_SUCCESS;
        case MSG_CLOSEDS:
            fonte_aberta = habilitada = 0;
            return TWRC_SUCCESS;
        }
        return TWRC_FAILURE;
    }
    if (!fonte_aberta)
        return TWRC_FAILURE;
    if (dg == DG_CONTROL && dat == DAT_USERINTERFACE && (msg == MSG_ENABLEDS || msg == MSG_DISABLEDS)) {
        habilitada = msg == MSG_ENABLEDS;
        estado = AGUARDANDO;
        habilitada_em = agora();
        return TWRC_SUCCESS;
    }
    if (dg == DG_CONTROL && dat == DAT_EVENT && msg == MSG_PROCESSEVENT) {
        TW_EVENT *evento = dados;
        if (!habilitada || estado != AGUARDANDO || agora() - habilitada_em < 1.0)
            return TWRC_NOTDSEVENT;
        estado = proxima_folha() ? PRONTA : ENCERRADA;
        evento->TWMessage = estado == PRONTA ? MSG_XFERREADY : MSG_CLOSEDSREQ;
        return TWRC_DSEVENT;
    }
    if (dg == DG_IMAGE && dat == DAT_IMAGENATIVEXFER && msg == MSG_GET && estado == PRONTA) {
        void *dib = ler_dib();
        if (dib == NULL)
            return TWRC_FAILURE;
        *(void **)dados = dib;
        estado = ENCERRADA;
        return TWRC_XFERDONE;
    }
    if (dg == DG_CONTROL && dat == DAT_PENDINGXFERS && msg == MSG_ENDXFER) {
        ((TW_PENDINGXFERS *)dados)->Count = 0;
        return TWRC_SUCCESS;
    }
    return TWRC_FAILURE;
}

void *GlobalLock(void *handle) { return handle; }
int GlobalUnlock(void *handle) { (void)handle; return 0; }
void *GlobalFree(void *handle) { free(handle); return NULL; }
