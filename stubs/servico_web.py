#!/usr/bin/python3
"""Stand-in for the Filmagem web service behind the Url* settings.

A small HTTP server on 127.0.0.1 that answers the station's JSON POSTs from the data file
servico_web.json (companies, kits, cameras). It keeps the station's last status, a queue of
upload requests that a person fills by POST /fila, the clips it receives (one folder per
inspection) and a log of the errors the station reports (erros.log in its folder).
"""
import argparse, base64, binascii, collections, json, os, threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

DADOS = json.load(open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "servico_web.json"), encoding="utf-8"))
fila = collections.deque()
trava = threading.Lock()
pasta = "servico_web"


def empresa(codigo):
    return next((e for e in DADOS["empresas"] if e["EmpresaID"] == codigo), None)


def kit_dto(codigo_empresa, kit):
    return {"CodKit": kit["CodKit"], "CodEmpresa": codigo_empresa, "Nome": kit["Nome"], "Camera": kit["Camera"]}


def listar_empresas(_):
    return [{c: e[c] for c in ("EmpresaID", "Nome", "CNPJ", "DataInsercao")} for e in DADOS["empresas"]]


def listar_kits(pedido):
    e = empresa(pedido["EmpresaID"])
    return [kit_dto(e["EmpresaID"], k) for k in e["Kits"]] if e else []


def ativar(pedido):
    e = empresa(pedido["EmpresaID"])
    if e is None:
        return "Falha: empresa %s não cadastrada" % pedido["EmpresaID"]
    kit = next((k for k in e["Kits"] if k["CodKit"] == pedido["CodKit"]), None)
    if kit is None:
        return "Falha: kit %s não pertence à empresa %s" % (pedido["CodKit"], e["EmpresaID"])
    dto = {c: e[c] for c in ("EmpresaID", "Nome", "CNPJ", "RepositorioUpdate", "DataInsercao")}
    dto["KitCamera"] = kit_dto(e["EmpresaID"], kit)
    return dto


def reportar(status):
    with open(os.path.join(pasta, "status.json"), "w", encoding="utf-8") as arquivo:
        json.dump(status, arquivo, ensure_ascii=False)
    with trava:
        return fila.popleft() if fila else ""


def enfileirar(pedido):
    faltam = [c for c in ("CodVideo", "DataInicial", "DataFinal", "Camera") if c not in pedido]
    if faltam:
        return "Falha: faltam " + ", ".join(faltam)
    with trava:
        fila.append(pedido)
    return "Pedido %s na fila" % pedido["CodVideo"]


def pasta_vistoria(codigo):
    return os.path.join(pasta, "vistoria%s" % codigo)


def enviar(envio):
    try:
        midia = base64.b64decode(envio["Midia"], validate=True)
    except (KeyError, TypeError, binascii.Error):
        return "Falha: mídia ausente ou base64 inválido"
    if not midia:
        return "Falha: mídia vazia"
    os.makedirs(pasta_vistoria(envio["CodVistoria"]), exist_ok=True)
    with open(os.path.join(pasta_vistoria(envio["CodVistoria"]), "%d.mp4" % envio["Id"]), "wb") as arquivo:
        arquivo.write(midia)
    return "Recebido vídeo %d da vistoria %s" % (envio["Id"], envio["CodVistoria"])


def processar(envio):
    faltam = [str(i) for i in range(envio["UltimoVideo"])
              if not os.path.isfile(os.path.join(pasta_vistoria(envio["CodVistoria"]), "%d.mp4" % i))]
    if faltam:
        return "Falha: vistoria %s sem os vídeos %s" % (envio["CodVistoria"], ", ".join(faltam))
    return "Vistoria %s liberada para processamento com %d vídeos" % (envio["CodVistoria"], envio["UltimoVideo"])


def registrar_erro(erro):
    with open(os.path.join(pasta, "erros.log"), "a", encoding="utf-8") as log:
        log.write("%s empresa %s em %s: %s\n" % (erro.get("DataHora"), erro.get("EmpresaId"), erro.get("NomeComputador"), erro.get("Descricao")))
    return "Erro registrado"


ROTAS = {"/empresa/listar": listar_empresas, "/kitcamera/listar": listar_kits, "/filmagem/ativar": ativar,
         "/filmagem/reportar": reportar, "/fila": enfileirar, "/video/enviar": enviar,
         "/video/processar": processar, "/filmagem/erro": registrar_erro}


class Atendente(BaseHTTPRequestHandler):
    def do_POST(self):
        rota = ROTAS.get(self.path.split("?")[0])
        if rota is None:
            return self.responder(404, "404 - File or directory not found.")
        texto = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        try:
            pedido = json.loads(texto) if texto.strip() else None
            resposta = rota(pedido)
        except (ValueError, KeyError, TypeError, AttributeError) as erro:
            return self.responder(400, "Falha: pedido inválido (%s)" % erro)
        self.responder(200, resposta if isinstance(resposta, str) else json.dumps(resposta, ensure_ascii=False))

    def responder(self, codigo, texto):
        corpo = texto.encode("utf-8")
        self.send_response(codigo)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(corpo)))
        self.end_headers()
        self.wfile.write(corpo)


if __name__ == "__main__":
    argumentos = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    argumentos.add_argument("--porta", type=int, default=8090)
    argumentos.add_argument("--pasta", default=pasta, help="where clips, status.json and erros.log are kept")
    opcoes = argumentos.parse_args()
    pasta = opcoes.pasta
    os.makedirs(pasta, exist_ok=True)
    ThreadingHTTPServer(("127.0.0.1", opcoes.porta), Atendente).serve_forever()
