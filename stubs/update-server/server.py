#!/usr/bin/env python3
"""Stand-in for the maker's update server; it is not the real server.

It serves the files of a folder (this one unless another is given) for any host name, so it
can stand as the HTTP proxy of the program: started with http_proxy=http://127.0.0.1:PORT, the
program opens a tunnel (CONNECT) through it to https://<maker's address>, and the stand-in
answers inside the tunnel over TLS with a certificate for that host name, so the program gets
downloads/version.xml from here. The certificates are signed by an authority that the stand-in
makes at start (with the openssl command) and writes to FOLDER/ca.pem; the program trusts them
once that file is in Mono's trust store: cert-sync --user FOLDER/ca.pem

Usage: python3 server.py [PORT [FOLDER]]    (PORT defaults to 8080)
"""
import functools
import http.server
import os
import random
import ssl
import subprocess
import sys
import tempfile
import threading
import urllib.parse

work = tempfile.mkdtemp()
lock = threading.Lock()


def openssl(*args):
    subprocess.run(("openssl",) + args, check=True, capture_output=True)


def authority(folder):
    """Makes the signing key in the work folder and its certificate at FOLDER/ca.pem."""
    global ca_key, ca_cert
    ca_key, ca_cert = os.path.join(work, "ca.key"), os.path.join(folder, "ca.pem")
    openssl("req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "30", "-subj", "/CN=Update server stand-in",
            "-keyout", ca_key, "-out", ca_cert)


def certificate(host):
    """The certificate and key files for this host name, signed by the authority."""
    key, cert = os.path.join(work, host + ".key"), os.path.join(work, host + ".pem")
    with lock:
        if not os.path.exists(cert):
            request, names = os.path.join(work, host + ".csr"), os.path.join(work, host + ".ext")
            with open(names, "w") as f:
                f.write("subjectAltName=DNS:" + host + "\n")
            openssl("req", "-newkey", "rsa:2048", "-nodes", "-subj", "/CN=" + host, "-keyout", key, "-out", request)
            openssl("x509", "-req", "-in", request, "-CA", ca_cert, "-CAkey", ca_key, "-days", "30",
                    "-set_serial", str(random.getrandbits(63)), "-extfile", names, "-out", cert)
    return cert, key


class Handler(http.server.SimpleHTTPRequestHandler):
    def translate_path(self, path):
        # A request sent to a proxy names the whole URL: only its path is looked up.
        return super().translate_path(urllib.parse.urlsplit(path).path)

    def do_CONNECT(self):
        # The tunnel ends here: the requests that come through it are answered from the folder.
        context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        context.load_cert_chain(*certificate(self.path.rsplit(":", 1)[0]))
        self.send_response(200, "Connection established")
        self.end_headers()
        self.connection = context.wrap_socket(self.connection, server_side=True)
        self.rfile = self.connection.makefile("rb")
        self.wfile = self.connection.makefile("wb")
        self.close_connection = False


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
    folder = sys.argv[2] if len(sys.argv) > 2 else os.path.dirname(os.path.abspath(__file__))
    authority(folder)
    server = http.server.ThreadingHTTPServer(("127.0.0.1", port), functools.partial(Handler, directory=folder))
    server.serve_forever()
