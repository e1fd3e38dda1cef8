#!/usr/bin/env python3
# Stand-in for the update service, which is not in the repo. It serves over HTTP on 127.0.0.1 the files of one
# version of each application, in <directory>/<serverFolderName>/ (python3's http.server does that); the address
# of such a folder gives instead the list of its files, one line each: relative path, size, modification time
# (Unix seconds) and MD5, separated by tabs.
import argparse
import hashlib
import http.server
import io
import os


class Handler(http.server.SimpleHTTPRequestHandler):
    def list_directory(self, path):
        lines = []
        for folder, _, names in os.walk(path):
            for name in names:
                full = os.path.join(folder, name)
                with open(full, 'rb') as f:
                    md5 = hashlib.md5(f.read()).hexdigest()
                st = os.stat(full)
                relative = os.path.relpath(full, path).replace(os.sep, '/')
                lines.append('%s\t%d\t%d\t%s\n' % (relative, st.st_size, int(st.st_mtime), md5))
        data = ''.join(sorted(lines)).encode('utf-8')
        self.send_response(200)
        self.send_header('Content-Type', 'text/plain; charset=utf-8')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        return io.BytesIO(data)


parser = argparse.ArgumentParser()
parser.add_argument('--port', type=int, default=8000)
parser.add_argument('--directory', default=os.path.join(os.path.dirname(os.path.abspath(__file__)), 'www'))
args = parser.parse_args()
server = http.server.ThreadingHTTPServer(('127.0.0.1', args.port),
                                         lambda *a: Handler(*a, directory=args.directory))
server.serve_forever()
