#!/usr/bin/env python3
"""Stand-in for the two static-map picture services that handle/getlocationpic.ashx downloads:
AMap's  /v3/staticmap?location=lon,lat&zoom=..&size=W*H&markers=..&key=..      (Web.config AmapStaticMapUrl)
Baidu's /staticimage/v2?ak=..&mcode=..&center=lon,lat&width=W&height=H&zoom=.. (Web.config BaiduStaticMapUrl)
It answers a blank (white) PNG of the asked size; the handler saves it under upfiles/.
Usage: mapimage.py [port]  (default 8092), listens on 127.0.0.1.
"""
import struct
import sys
import zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit


def blank_png(width, height):
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
    rows = b"".join(b"\x00" + b"\xff" * (3 * width) for _ in range(height))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(rows, 9)) + chunk(b"IEND", b""))


def size(text, default):
    try:
        return max(1, min(2048, int(text)))
    except (TypeError, ValueError):
        return default


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        q = {k: v[0] for k, v in parse_qs(url.query).items()}
        path = url.path.rstrip("/")
        if path == "/v3/staticmap":
            w, _, h = q.get("size", "400*400").partition("*")
            width, height = size(w, 400), size(h, 400)
        elif path == "/staticimage/v2":
            width, height = size(q.get("width"), 400), size(q.get("height"), 300)
        else:
            self.send_error(404)
            return
        data = blank_png(width, height)
        self.send_response(200)
        self.send_header("Content-Type", "image/png")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, fmt, *args):
        sys.stderr.write("mapimage: " + (fmt % args) + "\n")


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8092
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
