#!/usr/bin/env python3
"""Stand-in for the update server that SelreTix's WebUpdater asks (the real server can't be had here).

GET <path>?Version=X answers the UpdateInfo XML that WebUpdater.GetCurrentVersion() reads, listing every
file of the served folder; GET /files/<name> serves that file, answering a Range request with 206 and the
rest of the file, since WebDownloader resumes. Bound to 127.0.0.1; prints the port it listens on.
By default it serves the cKonto stand-in's build output as version 1.0 (the version in its banks.txt).
"""
import argparse
import os
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape, quoteattr

here = os.path.dirname(os.path.abspath(__file__))
parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
parser.add_argument('--port', type=int, default=8421, help='0 takes a free port')
parser.add_argument('--folder', default=os.path.join(here, '..', 'cKonto', 'bin', 'Debug', 'net48'))
parser.add_argument('--version', default='1.0', help='the current version')
parser.add_argument('--success-message', default='cKonto was updated.')
options = parser.parse_args()


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        query = urllib.parse.parse_qs(url.query)
        if 'Version' in query:
            self.send_info(query['Version'][0])
        elif url.path.startswith('/files/'):
            self.send_file(os.path.join(options.folder, os.path.basename(urllib.parse.unquote(url.path))))
        else:
            self.send_error(404)

    def send_info(self, version):
        base = 'http://127.0.0.1:%d/files/' % self.server.server_port
        files = ''.join('<File RemoteUrl=%s LocalName=%s StartAfterUpdate="false" />' % (quoteattr(base + urllib.parse.quote(name)), quoteattr(name))
                        for name in sorted(os.listdir(options.folder)) if os.path.isfile(os.path.join(options.folder, name)))
        body = ('<?xml version="1.0" encoding="utf-8"?><UpdateInfo><CurrentVersion>%s</CurrentVersion><UpdateAvailable>%s</UpdateAvailable>'
                '<UpdateMessage>%s</UpdateMessage><SuccessMessage>%s</SuccessMessage><FailedMessage>%s</FailedMessage><UpdateFiles>%s</UpdateFiles></UpdateInfo>') % (
            escape(options.version), str(version != options.version).lower(),
            escape('Version %s is available (you have %s).\\nUpdate now?' % (options.version, version)),
            escape(options.success_message), 'The update failed.', files)
        self.send(200, body.encode('utf-8'), 'text/xml; charset=utf-8')

    def send_file(self, path):
        if not os.path.isfile(path):
            self.send_error(404)
            return
        with open(path, 'rb') as f:
            data = f.read()
        start = 0
        if self.headers.get('Range', '').startswith('bytes='):
            start = int(self.headers['Range'][6:].split('-')[0] or 0)
            if start >= len(data):
                self.send_error(416)
                return
        headers = {'Content-Range': 'bytes %d-%d/%d' % (start, len(data) - 1, len(data))} if 'Range' in self.headers else {}
        self.send(206 if headers else 200, data[start:], 'application/octet-stream', headers)

    def send(self, status, body, content_type, headers={}):
        self.send_response(status)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(body)))
        for name, value in headers.items():
            self.send_header(name, value)
        self.end_headers()
        self.wfile.write(body)


server = ThreadingHTTPServer(('127.0.0.1', options.port), Handler)
print('update server on port %d, serving %s as version %s' % (server.server_port, os.path.abspath(options.folder), options.version), flush=True)
server.serve_forever()
