#!/usr/bin/env python3
"""Stand-in for the cell-tower / Wi-Fi location lookup that handle/getlocationpic.ashx calls:
/cell/?mcc=..&mnc=..&lac=..&ci=..&output=xml   (Web.config CellocationCellUrl)
/wifi/?mac=..&output=xml                      (Web.config CellocationWifiUrl)
It answers <response><errcode/><lat/><lon/><radius/><address/></response>, the XML the handler
reads, from the small table below; an unknown cell or access point gets errcode 10001 and
empty lat/lon/address (the handler then answers "no").
Usage: cellocation.py [port]  (default 8093), listens on 127.0.0.1.
"""
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit
from xml.sax.saxutils import escape

# (mcc, mnc, lac, ci) -> (lat, lon, radius, address)
CELLS = {
    ("460", "0", "4301", "20986"): ("39.907900", "116.397400", "550", "北京市东城区东长安街"),
    ("460", "1", "9340", "3721"): ("31.230400", "121.473700", "800", "上海市黄浦区人民大道"),
}
# mac (lower case, ':' separated) -> (lat, lon, radius, address)
WIFI = {
    "00:87:36:05:5d:eb": ("22.543100", "114.057900", "60", "广东省深圳市福田区深南大道"),
}


def answer(found):
    lat, lon, radius, address = found or ("", "", "", "")
    return ('<?xml version="1.0" encoding="UTF-8"?>\n<response><errcode>%s</errcode><lat>%s</lat>'
            "<lon>%s</lon><radius>%s</radius><address>%s</address></response>"
            % ("0" if found else "10001", lat, lon, radius, escape(address)))


def norm(value):
    value = (value or "").strip()
    return str(int(value)) if value.isdigit() else value


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        q = {k: v[0] for k, v in parse_qs(url.query).items()}
        path = url.path.rstrip("/")
        if path == "/cell":
            found = CELLS.get((norm(q.get("mcc")), norm(q.get("mnc")), norm(q.get("lac")), norm(q.get("ci"))))
        elif path == "/wifi":
            found = WIFI.get((q.get("mac") or "").strip().lower().replace("-", ":"))
        else:
            self.send_error(404)
            return
        data = answer(found).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, fmt, *args):
        sys.stderr.write("cellocation: " + (fmt % args) + "\n")


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8093
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
