"""Stand-in cloud service platform (003, csp.example and biz.example): users, registration codes,
tokens, organisations, members, external codes and subscriptions, with the platform's error codes."""
import json, random, uuid
from urllib.parse import unquote_plus
from core import route, find_user, pwd_md5, LOCK, STATE

CSP = r"csp\.example"


def fail(code):
    return 200, {"result": "false", "errorCode": code}


def body_json(r):
    """POST data is a JSON object, URL-encoded, after an optional "name=" prefix."""
    t = unquote_plus(r.text())
    return json.loads(t[t.index("{"):]) if "{" in t else {}


def app_error(r, *keys):
    """The app credentials that CSPRequest fills in must be this platform's own (seed.json csp_app)."""
    app = STATE.get("csp_app", {})
    for k in keys:
        if r.query.get(k) != app.get(k):
            return {"appKey": "10006", "appSecret": "10007", "client_id": "10006", "client_secret": "10007"}[k]
    return None


def refused(r, *keys):
    """The platform's refusal when the app credentials are not its own, else None."""
    code = app_error(r, *keys)
    return fail(code) if code else None


def orgs():
    return STATE.setdefault("orgs", {})


def token_user(r):
    uid = STATE.setdefault("tokens", {}).get(r.query.get("access_token", ""))
    return next((u for u in STATE["users"] if u["user_id"] == uid), None)


def new_user(**fields):
    u = dict(fields, user_id="U" + uuid.uuid4().hex[:10])
    STATE["users"].append(u)
    return u


@route("(POST|GET)", CSP + r"|(test-)?auth\.example", r"/internal_api/client_authentication_with_userInfo")
def authenticate(r):
    with LOCK:
        if r.host.startswith("csp"):
            err = app_error(r, "client_id", "client_secret")
            if err:
                return 200, {"auth_result": "false", "errorCode": err}
        a = r.args()
        u = find_user(a.get("auth_username"))
        if u is None:
            return 200, {"auth_result": "false", "errorCode": "20119"}
        given = a.get("password", "")
        if given.lower() != pwd_md5(u) and given != u.get("password"):
            return 200, {"auth_result": "false", "errorCode": "20129"}
        token = uuid.uuid4().hex
        STATE.setdefault("tokens", {})[token] = u["user_id"]
        return 200, {"auth_result": "true", "user_id": u["user_id"], "access_token": token}


@route("POST", CSP, r"/internal_api/v1/user/findUserByIdentify")
def find_user_by_identify(r):
    with LOCK:
        if (bad := refused(r, "appKey")):
            return bad
        u = find_user(body_json(r).get("userIdentify"))
        return 200, {"result": "true", "exists": "1" if u else "0", "userId": u["user_id"] if u else ""}


@route("GET", CSP, r"/internal_api/v1/(emailRegisterCode|mobileMsg)")
def send_regist_code(r):
    with LOCK:
        if (bad := refused(r, "appKey")):
            return bad
        identify = r.query.get("email") or r.query.get("mobile")
        if not identify:
            return fail("10004")
        if find_user(identify):
            return fail("20103" if "email" in r.query else "20104")
        STATE.setdefault("regcodes", {})[identify] = "%06d" % random.randrange(1000000)
        return 200, {"result": "true"}


@route("POST", CSP, r"/internal_api/v1/orgUser/(regMemberUserWithMobile|regEnterUserWithEmailCode)")
def register(r):
    with LOCK:
        keys = ("appKey", "client_id", "client_secret") if "Mobile" in r.path else ("appKey",)
        if (bad := refused(r, *keys)):
            return bad
        b = body_json(r)
        identify = b.get("mobile") or b.get("email")
        if b.get("originCode") != STATE.get("csp_app", {}).get("originCode"):
            return fail("20001")
        if find_user(identify):
            return fail("20104" if "mobile" in b else "20103")
        if any(u.get("name") == b.get("name") for u in STATE["users"]):
            return fail("20122")
        if STATE.get("regcodes", {}).get(identify) != b.get("registCode"):
            return fail("20010")
        del STATE["regcodes"][identify]
        kind = "mobile" if "mobile" in b else "email"
        u = new_user(**{kind: identify, "name": b.get("name"), "password_md5": b.get("password", "").lower()})
        return 200, {"result": "true", "userId": u["user_id"]}


@route("GET", CSP, r"/api/v1/user")
def user_orgs(r):
    with LOCK:
        if (bad := refused(r, "appKey")):
            return bad
        u = token_user(r)
        if u is None:
            return fail("20106")
        mine = [{"orgId": k, "orgFullName": o["orgFullName"]} for k, o in orgs().items() if u["user_id"] in o["members"]]
        if not mine:
            return fail("20110")
        return 200, {"result": "true", "userId": u["user_id"], "orgListInfo": {"orgList": mine}}


@route("POST", CSP, r"/api/v1/orgUser/createNewOrg")
def create_org(r):
    with LOCK:
        if (bad := refused(r, "appKey")):
            return bad
        u = token_user(r)
        if u is None:
            return fail("20106")
        name = body_json(r).get("orgFullName", "")
        if len(name) > 100:
            return fail("10003")
        if any(o["orgFullName"] == name for o in orgs().values()):
            return fail("20231")
        org_id = str(90000000000 + len(orgs()) + 100)
        orgs()[org_id] = {"orgFullName": name, "members": [u["user_id"]], "admin": u["user_id"], "external": {}, "subscriptions": {}}
        return 200, {"result": "true", "orgId": org_id}


def org_by_id(org_id):
    return orgs().get(org_id or "")


@route("POST", CSP, r"/special_api/v1/orgAddExistsUser")
def join_org(r):
    with LOCK:
        if app_error(r, "appKey", "appSecret"):
            return fail("20235")
        b = body_json(r)
        org = org_by_id(b.get("orgId"))
        if org is None:
            return fail("20204")
        if not any(u["user_id"] == b.get("userId") for u in STATE["users"]):
            return fail("20106")
        if b["userId"] in org["members"]:
            return fail("20116")
        org["members"].append(b["userId"])
        return 200, {"result": "true"}


@route("POST", CSP, r"/special_api/v1/orgUser/judgeUsersInOrg")
def judge_users(r):
    with LOCK:
        if (bad := refused(r, "appKey", "appSecret")):
            return bad
        org = org_by_id(r.query.get("orgId"))
        if org is None:
            return fail("20204")
        ids = [i for i in r.query.get("userIdList", "").split(",") if i]
        return 200, {"result": "true", "userInfo": [{"userId": i, "isInOrg": "true" if i in org["members"] else "false"} for i in ids]}


@route("POST", CSP, r"/(api|special_api)/v1/orgExternal/(setOrgExternal|setOrgExternalByApp)")
def set_external(r):
    with LOCK:
        if app_error(r, "appKey", "appSecret"):
            return fail("20305")
        org = org_by_id(r.query.get("orgId"))
        if org is None:
            return fail("20204")
        if r.path.startswith("/api/"):
            u = token_user(r)
            if u is None or u["user_id"] not in org["members"]:
                return fail("20123")
        try:
            external = json.loads(r.query.get("external") or "{}")
        except ValueError:
            return fail("10001")
        if not external:
            return fail("20238")
        org["external"].update(external)
        return 200, {"result": "true"}


@route("POST", CSP, r"/special_api/v1/orgExternal/findOrgExternalList")
def find_external(r):
    with LOCK:
        if (bad := refused(r, "appKey", "appSecret")):
            return bad
        ids = [i for i in r.query.get("orgIdList", "").split(",") if org_by_id(i)]
        return 200, {"result": "true", "orgExternalList": [{"orgId": i, "external": org_by_id(i)["external"]} for i in ids]}


def sub_infos(org, app_id=None):
    return [dict(s, appId=a) for a, s in org["subscriptions"].items() if app_id in (None, a)]


@route("POST", CSP, r"/api/v1/subscribe/orgSubUnlimitedApp")
def subscribe(r):
    with LOCK:
        if (bad := refused(r, "appKey", "appSecret")):
            return bad
        try:
            org_id = json.loads(r.query.get("param") or "{}").get("orgId")
        except ValueError:
            return fail("10001")
        org, u = org_by_id(org_id), token_user(r)
        if org is None:
            return fail("20204")
        if u is None or u["user_id"] not in org["members"]:
            return fail("20123")
        app = STATE["csp_app"]
        org["subscriptions"][app["appId"]] = {"status": "1", "startDate": "2026-01-01", "endDate": "2099-12-31", "license": "unlimited",
                                              "type": "1", "authenticationType": "1", "appName": app.get("appName", "")}
        return 200, {"result": "true"}


@route("POST", CSP, r"/special_api/v1/subscribe/cancelOrgSubscribedAppSpec")
def unsubscribe(r):
    with LOCK:
        if (bad := refused(r, "appKey", "appSecret")):
            return bad
        org = org_by_id(r.query.get("orgId"))
        if org is None:
            return fail("20204")
        sub = org["subscriptions"].get(STATE["csp_app"]["appId"])
        if sub is None:
            return fail("20415")
        sub["status"] = "0"
        return 200, {"result": "true"}


@route("GET", CSP, r"/api/v1/subscribe/getOrgSubAppDetailInfo")
def sub_detail(r):
    with LOCK:
        if (bad := refused(r, "appKey")):
            return bad
        org, u = org_by_id(r.query.get("orgId")), token_user(r)
        if org is None or u is None or u["user_id"] not in org["members"]:
            return fail("20123")
        return 200, {"result": "true", "orgSubAppDetailInfo": json.dumps(sub_infos(org))}


@route("POST", CSP, r"/special_api/v1/subscribe/findOrgSubAppDetailInfoList")
def sub_detail_list(r):
    with LOCK:
        if (bad := refused(r, "appKey", "appSecret")):
            return bad
        ids = [i for i in r.query.get("orgIds", "").split(",") if org_by_id(i)]
        app_ids = r.query.get("appIds", "").split(",")
        return 200, {"result": "true", "orgSubAppDetailInfoList": [
            {"orgId": i, "orgSubAppDetailInfo": [s for s in sub_infos(org_by_id(i)) if s["appId"] in app_ids]} for i in ids]}


@route("GET", CSP, r"/special_api/v1/organization/organizationUser")
def organization_user(r):
    with LOCK:
        if (bad := refused(r, "appKey", "appSecret")):
            return bad
        ident = r.query.get("orgIdentify", "")
        hit = [o for k, o in orgs().items() if ident == k or ident in map(str, o["external"].values())]
        if not hit:
            return fail("20204")
        users = [u for u in STATE["users"] if u["user_id"] in hit[0]["members"]]
        return 200, {"result": "true", "users": [{"userId": u["user_id"], "name": u.get("name", u.get("username", "")),
                                                 "mobile": u.get("mobile", ""), "email": u.get("email", "")} for u in users]}


@route("POST", CSP, r"/special_api/v1/orgAddUser")
def org_add_user(r):
    with LOCK:
        f = r.form()
        app = STATE.get("csp_app", {})
        if f.get("appKey") != app.get("appKey") or f.get("appSecret") != app.get("appSecret"):
            return fail("20235")
        if f.get("originCode") != app.get("originCode"):
            return fail("20001")
        org = org_by_id(f.get("orgId"))
        if org is None:
            return fail("20204")
        infos = json.loads(f.get("userInfoArrayList") or "[]")
        if len(infos) > 100:
            return fail("20024")
        added = []
        for info in infos:
            identify = info.get("mobile") or info.get("email")
            u = find_user(identify) or new_user(**{("mobile" if "mobile" in info else "email"): identify, "name": info.get("name")})
            if u["user_id"] not in org["members"]:
                org["members"].append(u["user_id"])
            added.append({"userId": u["user_id"], "identify": identify})
        return 200, {"result": "true", "users": added}


@route("GET", r"biz\.example", r"/api/v1/product/getPartnerBySn")
def partner_by_sn(r):
    with LOCK:
        if app_error(r, "appKey") or token_user(r) is None:
            return 200, {"result": False, "error": {"msg": "appKey或access_token无效"}}
        code = STATE.get("partners", {}).get(r.query.get("productSn", ""))
        if code is None:
            return 200, {"result": False, "error": {"msg": "产品序列号没有对应的合伙人"}}
        return 200, {"result": True, "value": {"code": code}}
