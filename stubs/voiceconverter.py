#!/usr/bin/env python3
"""Stand-in for the AMR->MP3 voice converter service that handle/voice.ashx calls.

voice.ashx saves an Android voice message as <webroot>/upfiles/<foldername>/<voicename>.amr and
then POSTs foldername=...&voicename=... to http://<request host>:8090/VoiceContent/voice
(the same pair also in the query string). This stand-in converts that file with Debian's
ffmpeg into <webroot>/upfiles/<foldername>/<voicename>.mp3 (the name the chat row points to)
and answers "ok"; on failure it answers HTTP 500 with the reason.
Usage: voiceconverter.py [port] [webroot]  (defaults 8090 and <repo>/001_BRAVONOR/src/BRAVONOR,
or $BRAVONOR_WEBROOT), listens on 127.0.0.1.
"""
import os
import re
import subprocess
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

REPO = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
WEBROOT = os.environ.get("BRAVONOR_WEBROOT") or os.path.join(REPO, "001_BRAVONOR", "src", "BRAVONOR")
NAME = re.compile(r"^[A-Za-z0-9_-]+$")


class Handler(BaseHTTPRequestHandler):
    def _reply(self, code, text):
        data = text.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def _convert(self, body):
        url = urlsplit(self.path)
        if url.path.rstrip("/") != "/VoiceContent/voice":
            return self._reply(404, "not found")
        args = parse_qs(url.query)
        args.update(parse_qs(body))
        folder = (args.get("foldername") or [""])[0]
        voice = (args.get("voicename") or [""])[0]
        if not NAME.match(folder) or not NAME.match(voice):
            return self._reply(400, "foldername and voicename required")
        base = os.path.join(WEBROOT, "upfiles", folder, voice)
        if not os.path.isfile(base + ".amr"):
            return self._reply(404, "no such voice file")
        run = subprocess.run(["ffmpeg", "-nostdin", "-hide_banner", "-loglevel", "error", "-y",
                              "-i", base + ".amr", "-codec:a", "libmp3lame", base + ".mp3"],
                             capture_output=True, text=True, timeout=120)
        if run.returncode != 0:
            return self._reply(500, "ffmpeg failed: " + run.stderr.strip())
        self._reply(200, "ok")

    def do_POST(self):
        n = int(self.headers.get("Content-Length") or 0)
        self._convert(self.rfile.read(n).decode("utf-8", "replace") if n else "")

    def do_GET(self):
        self._convert("")

    def log_message(self, fmt, *args):
        sys.stderr.write("voiceconverter: " + (fmt % args) + "\n")


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8090
    if len(sys.argv) > 2:
        WEBROOT = os.path.abspath(sys.argv[2])
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
