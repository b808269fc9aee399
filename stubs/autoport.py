#!/usr/bin/env python3
"""Stands in for the text-to-speech service `/handle/autoport.ashx` that AutoDailTask.ashx
(AutoDialTask.ashx.cs speech_synthesis, http://<request host>:100/handle/autoport.ashx) and
getdata.aspx (speech_synthesis) POST to.

Request: application/x-www-form-urlencoded `speechtype, words (UTF-8, %XX), per, vol, speed, pit`
(per: 0 female voice, otherwise male; vol/speed/pit 0..15, 5 = normal).
Work: Debian's espeak-ng speaks `words` into a .wav file (Mandarin voice when the text holds
Chinese characters, English otherwise) under TTS_DIR (default <repo>/.run/tts).
Reply: text/plain, the absolute path of the .wav file (the caller keeps it when it holds ".wav"
and stores it as the task's voice path); an empty reply when there is nothing to speak or
espeak-ng fails.

Usage: autoport.py [port ...]   (listens on 127.0.0.1; default port 100)
"""
import hashlib
import os
import re
import subprocess
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
TTS_DIR = os.environ.get("TTS_DIR", os.path.join(ROOT, ".run", "tts"))
CJK = re.compile("[\u3400-\u9fff]")


def level(form, name, default=5):
    try:
        return max(0, min(15, int(form.get(name, [default])[0])))
    except ValueError:
        return default


def synthesize(form):
    words = form.get("words", [""])[0].strip()
    if not words:
        return ""
    voice = "cmn" if CJK.search(words) else "en"
    if form.get("per", ["1"])[0] == "0":
        voice += "+f3"
    speed = 80 + 19 * level(form, "speed")      # 5 -> 175 words a minute, espeak's default
    pitch = min(99, 10 * level(form, "pit"))     # 5 -> 50, espeak's default
    amplitude = 20 * level(form, "vol")          # 5 -> 100, espeak's default
    key = "|".join([voice, str(speed), str(pitch), str(amplitude), words])
    os.makedirs(TTS_DIR, exist_ok=True)
    path = os.path.join(TTS_DIR, hashlib.md5(key.encode("utf-8")).hexdigest() + ".wav")
    if not os.path.exists(path):
        tmp = path + ".tmp"
        r = subprocess.run(["espeak-ng", "-v", voice, "-s", str(speed), "-p", str(pitch),
                            "-a", str(amplitude), "-w", tmp, "--", words],
                           stdout=subprocess.DEVNULL, stderr=subprocess.PIPE, timeout=60)
        if r.returncode != 0 or not os.path.exists(tmp):
            sys.stderr.write("espeak-ng failed: %s\n" % r.stderr.decode("utf-8", "replace"))
            return ""
        os.replace(tmp, path)
    return path


class Handler(BaseHTTPRequestHandler):
    def answer(self, form):
        if urlsplit(self.path).path.lower() != "/handle/autoport.ashx":
            self.send_error(404)
            return
        body = synthesize(form).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        n = int(self.headers.get("Content-Length") or 0)
        data = self.rfile.read(n).decode("utf-8", "replace") if n else ""
        self.answer(parse_qs(data, keep_blank_values=True))

    def do_GET(self):
        self.answer(parse_qs(urlsplit(self.path).query, keep_blank_values=True))


def main():
    ports = [int(p) for p in sys.argv[1:]] or [100]
    servers = [ThreadingHTTPServer(("127.0.0.1", p), Handler) for p in ports]
    for s in servers[1:]:
        threading.Thread(target=s.serve_forever, daemon=True).start()
    servers[0].serve_forever()


if __name__ == "__main__":
    main()
