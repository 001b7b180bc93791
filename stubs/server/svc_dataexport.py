"""Stand-in data-export services (002): auth, process flow, logs."""
import uuid
from core import route, store, find_user, pwd_md5, LOCK, STATE


@route("GET", r"(test-)?auth\.example", r"/api/cia/doAuthentication/?")
def do_authentication(r):
    u = find_user(r.query.get("auth_username"))
    if u is None or pwd_md5(u) != r.query.get("password", "").lower():
        return 200, {"flag": "false", "data": None, "msg": "用户名或密码错误"}
    return 200, {"flag": "true", "data": {"org_id": u.get("org_id", ""), "user_id": u["user_id"]}}


@route("POST", r"(test-)?(flow|data)\.example", r"/api/(v1/process-flow|t3/v1/\w+)/(\w+)")
def data_export_post(r):
    try:
        body = r.json()
    except ValueError:
        return 400, {"result": False, "message": "body is not JSON"}
    name = r.path.rstrip("/").split("/")[-1]
    n = store(r.host + r.path, body)
    with LOCK:
        commands = STATE.get("commands", {}).get(name, [])
    who = body.get("user_id") or body.get("org_id") if isinstance(body, dict) else None
    return 200, {"result": True, "session_id": uuid.uuid4().hex, "user_id": who, "key": name,
                 "message": "stored %d" % n, "encrypt_data": None, "commands": commands}
