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
    return report(r, ["product"])


def report(r, required):
    """Stores a report as it comes; the site refuses ({"res":false}) one that lacks a required
    field, or every one while the state says "site_refuses"."""
    fields = r.args()
    store(r.host + r.path, fields)
    with LOCK:
        refused = STATE.get("site_refuses") or any(not fields.get(k) for k in required)
    return 200, {"res": not refused}


@route("POST", SITE, r"/robot/api/ambush/rallatix-ambushv1")
def ambush_t3(r):
    return report(r, ["toolsdata"])


@route("POST", SITE, r"/robot/api/ambush/t6-ambush")
def ambush_t6(r):
    return report(r, ["cpu_id", "rallatix_id"])


@route("POST", SITE, r"/robot/api/followrich/(click-shutter|rallatix-click)|/robot/api/tplus-expand/t3-expand-tplus")
def followrich(r):
    return report(r, [])


@route("POST", r"(test-)?data\.service\.example", r"/fubaodata/api/rallatix-soft/rallatix-infos")
def rallatix_infos(r):
    return report(r, ["type", "product"])


@route("POST", SITE, r"/partner_api/system-polling/create")
def system_polling(r):
    n = store(r.host + r.path, r.args())
    return 200, {"result": True, "id": n}


@route("POST", SITE, r"/robot/api/dbs/accounts")
def dbs_accounts(r):
    """Account backup: keeps each packed account (content[].Info) by org and account number."""
    try:
        body = r.json()
    except ValueError:
        return 400, {"result": False, "msg": "body is not JSON"}
    with LOCK:
        org = STATE.setdefault("dbs", {}).setdefault(body.get("org_id") or "", {})
        for d in body.get("content") or []:
            org[d.get("DsName")] = {"content": d.get("Info"), "product": body.get("product")}
    return 200, {"result": True, "count": len(body.get("content") or [])}


@route("GET", SITE, r"/robot/api/dbs/restore")
def dbs_restore(r):
    with LOCK:
        acc = STATE.get("dbs", {}).get(r.query.get("identify", ""), {}).get(r.query.get("datanum", ""))
    if acc is None:
        return 404, {"result": False, "msg": "no such account for this org"}
    return 200, {"result": True, "data": {"content": acc["content"], "product": acc["product"]}}


@route("POST", SITE, r"/robot/api/dbs/restore-acc-num")
def dbs_restore_num(r):
    store(r.host + r.path, r.args())
    return 200, {"result": True}
