#!/usr/bin/env python3
"""Stand-in for the maker's update server; it is not the real server.

It serves the files of a folder (this one unless another is given) for any host name, so it
can stand as the HTTP proxy of the program: started with http_proxy=http://127.0.0.1:PORT, the
program asks it for http://<maker's address>/downloads/version.xml and gets
downloads/version.xml from here.

Usage: python3 server.py [PORT [FOLDER]]    (PORT defaults to 8080)
"""
import functools
import http.server
import os
import sys
import urllib.parse


class Handler(http.server.SimpleHTTPRequestHandler):
    def translate_path(self, path):
        # A request sent to a proxy names the whole URL: only its path is looked up.
        return super().translate_path(urllib.parse.urlsplit(path).path)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8080
    folder = sys.argv[2] if len(sys.argv) > 2 else os.path.dirname(os.path.abspath(__file__))
    server = http.server.ThreadingHTTPServer(("127.0.0.1", port), functools.partial(Handler, directory=folder))
    server.serve_forever()
