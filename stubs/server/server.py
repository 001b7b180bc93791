#!/usr/bin/env python3
"""Stand-in server for every remote service the parts name (robot site, update server, data-export
services, cloud service platform, tax MCP service). Python 3 standard library only, 127.0.0.1 only.
It is the HTTP/HTTPS proxy of the process under test: plain requests arrive with their full URL,
CONNECT is answered with TLS for the requested name (certificates signed by the run's CA through
the openssl command). Each service answers from what it receives and from its own state (seed.json,
what was posted); unknown paths get 404. The host stub.admin reads (GET /state) and merges into
(POST /state) that state; PUT stub.admin/files/<host>/<path> gives a file that GET <host>/<path> serves."""
import argparse, json, os
import core
import svc_dataexport, svc_csp, svc_tax, svc_robot  # noqa: F401  (each module registers its routes)


def main():
    p = argparse.ArgumentParser()
    p.add_argument("--port", type=int, default=8399)
    p.add_argument("--dir", required=True, help="folder with ca.crt and ca.key; host certificates go there")
    p.add_argument("--seed", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "seed.json"))
    core.ARGS = ARGS = p.parse_args()
    if os.path.exists(ARGS.seed):
        with open(ARGS.seed, encoding="utf-8") as f:
            core.merge(core.STATE, json.load(f))
    srv = core.ThreadingHTTPServer(("127.0.0.1", ARGS.port), core.Handler)
    srv.daemon_threads = True
    print("stand-in server on 127.0.0.1:%d" % ARGS.port, flush=True)
    srv.serve_forever()


if __name__ == "__main__":
    main()
