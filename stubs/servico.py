#!/usr/bin/env python3
"""Stand-in for the company's document service (.../ctrl/ged/service.aspx), reached as an HTTP proxy.

It answers getSigDoc, getTpDoc, getTpDocInfAdic and docByOCR from its data file (servico.json beside it,
or the file given as the second argument). Usage: servico.py PORT [DATA_FILE]
"""
import json
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

DADOS = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "servico.json")


def responder(parametros):
    with open(DADOS, encoding="utf-8") as arquivo:
        dados = json.load(arquivo)
    pedido = parametros.get("id", [""])[0]
    if pedido == "getSigDoc":
        return "|".join(["OK"] + dados["siglas"])
    if pedido == "getTpDoc":
        return "|".join(["OK"] + list(dados["tipos"]))
    if pedido == "getTpDocInfAdic":
        return "|".join(["OK"] + dados["tipos"].get(parametros.get("sigDoc", [""])[0], []))
    if pedido == "docByOCR":
        indice = parametros.get("pOCR", [""])[0].split("|")
        for documento in dados["documentos"]:
            if indice[:3] == documento[:3]:
                return "|".join(["OK"] + documento)
        return "NOK|Documento não encontrado"
    return "NOK|Pedido desconhecido"


class Servico(BaseHTTPRequestHandler):
    def do_GET(self):
        corpo = responder(parse_qs(urlsplit(self.path).query)).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(corpo)))
        self.end_headers()
        self.wfile.write(corpo)

    def log_message(self, formato, *args):
        sys.stderr.write("servico: " + formato % args + "\n")


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Servico).serve_forever()
