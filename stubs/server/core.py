"""Core of the stand-in server (see server.py): routing, state, proxy and TLS."""
import argparse, base64, hashlib, json, os, re, socketserver, ssl, subprocess, sys, threading, time, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs, unquote_plus

LOCK = threading.RLock()
STATE = {"users": [], "posts": {}}
ROUTES = []
FILES = {}  # "host/path" -> (content type, bytes), given through stub.admin/files/<host>/<path>
CERTS = {}
ARGS = None


def route(method, hosts, path):
    def deco(fn):
        ROUTES.append((method, re.compile(hosts), re.compile(path + "$"), fn))
        return fn
    return deco


def md5(s):
    return hashlib.md5(s.encode("utf-8")).hexdigest()


def pwd_md5(u):
    return (u.get("password_md5") or md5(u.get("password", ""))).lower()


def store(key, item):
    with LOCK:
        STATE["posts"].setdefault(key, []).append(item)
        return len(STATE["posts"][key])


def find_user(name):
    with LOCK:
        for u in STATE["users"]:
            if name and name in (u.get("username"), u.get("mobile"), u.get("email"), u.get("user_id")):
                return u
    return None


def merge(dst, src):
    for k, v in src.items():
        if isinstance(v, dict) and isinstance(dst.get(k), dict):
            merge(dst[k], v)
        elif isinstance(v, list) and isinstance(dst.get(k), list):
            dst[k].extend(v)
        else:
            dst[k] = v


class Req:
    def __init__(self, method, host, path, query, headers, body):
        self.method, self.host, self.path, self.headers, self.body = method, host, path, headers, body
        self.query = {k: v[0] for k, v in parse_qs(query, keep_blank_values=True).items()}

    def text(self):
        return self.body.decode("utf-8", "replace")

    def json(self):
        return json.loads(self.text())

    def form(self):
        return {k: v[0] for k, v in parse_qs(self.text(), keep_blank_values=True).items()}

    def args(self):
        """Query, form and JSON body fields together (the services take either)."""
        out = dict(self.query)
        t = self.text().strip()
        if t.startswith("{"):
            try:
                out.update(json.loads(t))
            except ValueError:
                pass
        elif t:
            out.update(self.form())
        return out


# ---- admin ----
@route("GET", r"stub\.admin", r"/state")
def admin_state(r):
    with LOCK:
        return 200, STATE


@route("POST", r"stub\.admin", r"/state")
def admin_merge(r):
    with LOCK:
        merge(STATE, r.json())
        return 200, {"result": True}


@route("PUT|POST", r"stub\.admin", r"/files/.+")
def admin_file(r):
    with LOCK:
        FILES[r.path[len("/files/"):]] = (r.headers.get("Content-Type") or "application/octet-stream", r.body)
        return 200, {"result": True, "bytes": len(r.body)}


# ---- TLS ----
def cert_for(host):
    with LOCK:
        if host in CERTS:
            return CERTS[host]
        d = ARGS.dir
        key, crt, csr = os.path.join(d, "host.key"), os.path.join(d, host + ".crt"), os.path.join(d, host + ".csr")
        if not os.path.exists(key):
            subprocess.run(["openssl", "genrsa", "-out", key, "2048"], check=True, capture_output=True)
        if not os.path.exists(crt):
            ext = os.path.join(d, host + ".ext")
            with open(ext, "w") as f:
                f.write("subjectAltName=DNS:%s\nextendedKeyUsage=serverAuth\n" % host)
            subprocess.run(["openssl", "req", "-new", "-key", key, "-subj", "/CN=" + host, "-out", csr], check=True, capture_output=True)
            subprocess.run(["openssl", "x509", "-req", "-in", csr, "-CA", os.path.join(d, "ca.crt"), "-CAkey", os.path.join(d, "ca.key"),
                            "-set_serial", str(int(time.time() * 1000)), "-days", "800", "-extfile", ext, "-out", crt],
                           check=True, capture_output=True)
        ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        ctx.load_cert_chain(crt, key)
        CERTS[host] = ctx
        return ctx


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    tunnel_host = None

    def log_message(self, fmt, *a):
        sys.stderr.write("stub: " + (fmt % a) + "\n")

    def do_CONNECT(self):
        host = self.path.split(":")[0]
        self.send_response(200, "Connection Established")
        self.end_headers()
        conn = cert_for(host).wrap_socket(self.connection, server_side=True)
        self.connection, self.tunnel_host = conn, host
        self.rfile = conn.makefile("rb", -1)
        self.wfile = socketserver._SocketWriter(conn)
        self.close_connection = False
        while not self.close_connection:
            self.handle_one_request()
        self.close_connection = True

    def dispatch(self):
        if self.tunnel_host:
            host, parts = self.tunnel_host, urlsplit(self.path)
        else:
            parts = urlsplit(self.path)
            host = parts.hostname or (self.headers.get("Host") or "").split(":")[0]
        n = int(self.headers.get("Content-Length") or 0)
        body = self.rfile.read(n) if n else b""
        req = Req(self.command, host, unquote_plus(parts.path) if "%" in parts.path else parts.path, parts.query, self.headers, body)
        self.log_message("%s %s%s", self.command, host, req.path)
        f = FILES.get(host + req.path) if self.command == "GET" else None
        out = (200, f[1], f[0]) if f else (404, {"error": "not found", "host": host, "path": req.path})
        for method, hosts, path, fn in ROUTES:
            if re.fullmatch(method, self.command) and hosts.fullmatch(host) and path.match(req.path):
                try:
                    out = fn(req)
                except Exception as e:  # a service error is a 500, not a dead server
                    out = (500, {"error": repr(e)})
                break
        status, payload = out[0], out[1]
        ctype = out[2] if len(out) > 2 else None
        if isinstance(payload, (dict, list)) or payload is None:
            data, ctype = json.dumps(payload, ensure_ascii=False, separators=(",", ":")).encode("utf-8"), ctype or "application/json; charset=utf-8"
        elif isinstance(payload, str):
            data, ctype = payload.encode("utf-8"), ctype or "text/plain; charset=utf-8"
        else:
            data, ctype = payload, ctype or "application/octet-stream"
        self.send_response(status)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(data)))
        # One request per connection: a client's idle kept-alive tunnels would hold its few
        # connections to the proxy and starve its next requests. Mono reads a proxied plain
        # request's answer by its Proxy-Connection header, and would reuse the closed connection.
        self.send_header("Connection", "close")
        if not self.tunnel_host:
            self.send_header("Proxy-Connection", "close")
        self.close_connection = True
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(data)

    do_GET = do_POST = do_PUT = do_DELETE = do_HEAD = dispatch


