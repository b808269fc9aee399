#!/usr/bin/env python3
"""Stand-in for the chat archive server ("AuthServer", Web.config Adminbackstage:Adminport).

ImClient.saveChat / saveChatinfo POST each chat message as JSON to
http://<Adminbackstage>:<Adminport>/SvrProcess.ashx?MethodName=PelnelioAddChat.
This stand-in accepts any POST, appends it as one JSON line {"path", "body"} to
<repo>/.run/archive/received.jsonl and answers {"rtncode":"0","RtnInfo":"ok"}.
GET /received answers a JSON array of everything received so far (for tests).
Usage: archive.py [port]  (default 8091), listens on 127.0.0.1.
"""
import json
import os
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
STORE = os.path.join(ROOT, ".run", "archive", "received.jsonl")
LOCK = threading.Lock()


class Handler(BaseHTTPRequestHandler):
    def _reply(self, code, text, ctype="application/json; charset=utf-8"):
        data = text.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(length).decode("utf-8", "replace")
        with LOCK:
            with open(STORE, "a", encoding="utf-8") as f:
                f.write(json.dumps({"path": self.path, "body": body}, ensure_ascii=False) + "\n")
        self._reply(200, '{"rtncode":"0","RtnInfo":"ok"}')

    def do_GET(self):
        if self.path.split("?")[0] != "/received":
            self._reply(404, '{"rtncode":"404","RtnInfo":"not found"}')
            return
        with LOCK:
            lines = open(STORE, encoding="utf-8").read().splitlines() if os.path.exists(STORE) else []
        self._reply(200, "[" + ",".join(lines) + "]")

    def log_message(self, fmt, *args):
        pass


if __name__ == "__main__":
    os.makedirs(os.path.dirname(STORE), exist_ok=True)
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8091
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
