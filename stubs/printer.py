#!/usr/bin/env python3
"""A plain stand-in for the printer's KcsIO SOAP service, the device these machines lack.

python3 stubs/printer.py PORT OUTDIR serves http://127.0.0.1:PORT/KcsIO/1.0.0.0/BasicHttp
until it is stopped. It reads the MTOM (SOAP 1.1) requests of RalveVex's WCF client, appends a
line a call to OUTDIR/printer.log (the operation, then name=value for each value it received,
the length of a data block), appends each SendData block to OUTDIR/<Key>.prn in the order of
the sequence numbers, and answers in MTOM as the client asks.
"""
import base64
import http.server
import itertools
import os
import re
import sys
import threading
import urllib.parse
import xml.etree.ElementTree as ET

KCSIO = "http://localhost/KcsIO/"
DATA = "http://schemas.datacontract.org/2004/07/localhost.KcsIO"
BOUNDARY = "printer-reply"
RESULTS = {
    "StartJob": '<StartJobResult xmlns:a="' + DATA + '"><a:Key>%d</a:Key></StartJobResult>',
    "StartPage": "<StartPageResult>true</StartPageResult>",
    "FinishPage": "<FinishPageResult>0</FinishPageResult>",
    "FinishJob": "<FinishJobResult>true</FinishJobResult>",
    "GetJobStatus": '<GetJobStatusResult xmlns:a="%s"/>' % DATA,
}
lock = threading.Lock()
keys = itertools.count(1)
blocks = {}  # Key -> [next sequence number, {sequence number: bytes not yet written}]


def parts(body):
    """The MIME parts of an MTOM body that begins with its own headers: [(headers, content)]."""
    boundary = re.search(rb'boundary="?([^";\r\n]+)', body).group(1)
    found = []
    for chunk in body.split(b"--" + boundary)[1:]:
        if chunk.startswith(b"--"):
            break
        head, _, content = chunk[2:].partition(b"\r\n\r\n")
        found.append((head.decode("latin-1"), content[:-2]))
    return found


class Printer(http.server.BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        body = self.rfile.read(int(self.headers["Content-Length"]))
        operation = self.headers["SOAPAction"].strip('"').rsplit("/", 1)[1]
        found = parts(body)
        binary = {re.search(r"Content-ID: <([^>]*)>", head, re.I).group(1): content for head, content in found[1:]}
        request = ET.fromstring(found[0][1]).find(".//{%s}%s" % (KCSIO, operation))
        values, data = {}, b""
        for element in request.iter():
            name = element.tag.split("}")[1]
            if name == "data":
                include = element.find("{http://www.w3.org/2004/08/xop/include}Include")
                data = binary[urllib.parse.unquote(include.get("href")[4:])] if include is not None \
                    else base64.b64decode(element.text or "")
                values["length"] = len(data)
            elif len(element) == 0 and element is not request and name != "Include":
                values[name] = element.text or ""
        result = RESULTS.get(operation, "")
        with lock:
            with open(os.path.join(OUTDIR, "printer.log"), "a") as log:
                log.write(" ".join([operation] + ["%s=%s" % value for value in values.items()]) + "\n")
            if operation == "StartJob":
                result %= next(keys)
            if operation == "SendData":
                self.store(values["Key"], int(values["sequenceNumber"]), data)
        if operation == "SendData":
            self.send_response(202)
            self.send_header("Content-Length", "0")
            self.end_headers()
            return
        envelope = ('<s:Envelope xmlns:s="http://schemas.xmlsoap.org/soap/envelope/"><s:Body>'
                    '<%sResponse xmlns="%s">%s</%sResponse></s:Body></s:Envelope>'
                    % (operation, KCSIO, result, operation))
        reply = ('--%s\r\nContent-ID: <root>\r\nContent-Transfer-Encoding: 8bit\r\n'
                 'Content-Type: application/xop+xml;charset=utf-8;type="text/xml"\r\n\r\n%s\r\n--%s--\r\n'
                 % (BOUNDARY, envelope, BOUNDARY)).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", 'multipart/related; type="application/xop+xml"; boundary="%s"; '
                         'start="<root>"; start-info="text/xml"' % BOUNDARY)
        self.send_header("Content-Length", str(len(reply)))
        self.end_headers()
        self.wfile.write(reply)

    def store(self, key, sequence_number, data):
        state = blocks.setdefault(key, [0, {}])
        state[1][sequence_number] = data
        with open(os.path.join(OUTDIR, key + ".prn"), "ab") as prn:
            while state[0] in state[1]:
                prn.write(state[1].pop(state[0]))
                state[0] += 1

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    OUTDIR = sys.argv[2]
    os.makedirs(OUTDIR, exist_ok=True)
    http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Printer).serve_forever()
