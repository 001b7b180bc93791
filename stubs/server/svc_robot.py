"""Stand-in robot site (001, service.robot-update.example and its test- twin): the update service
and the corpus (each answers the version and package it was given in the state), packages and
other files given through stub.admin, and the robot's reports (stored as they come)."""
from core import route, store, LOCK, STATE, FILES

SITE = r"(test-)?service\.robot-update\.example"


@route("GET", SITE, r"/robot/api/rallatix/auto-update")
def auto_update(r):
    with LOCK:
        u = STATE.get("updates", {}).get("%s/%s" % (r.query.get("product"), r.query.get("name")))
    return (200, u) if u else (404, {"error": "no update for this edition"})


@route("GET", SITE, r"/shop_static/rallatix/t3bao/update\.xml")
def update_xml(r):
    with LOCK:
        u = STATE.get("updates", {}).get("xml")
    if not u:
        return 404, {"error": "no update"}
    return 200, "<update><version>%s</version><url>%s</url></update>" % (u["version"], u["url"]), "text/xml; charset=utf-8"


@route("GET", SITE, r"/robot/api/rallatix/corpus")
def corpus(r):
    with LOCK:
        c = STATE.get("corpus")
    return (200, c) if c else (404, {"error": "no corpus"})


@route("POST", SITE, r"/robot/api/followrich/click-rallatix")
def click_rallatix(r):
    n = store(r.host + r.path, r.args())
    return 200, {"res": True, "count": n}
