"""Stand-in tax MCP service (005, mcp.example): filings stored with their user, tax number and
period; the status query answers that user's filings. Tokens come from the auth service."""
import json, re, time
from core import route, LOCK, STATE


def token_user_id(token):
    return STATE.setdefault("tokens", {}).get(token or "")


@route("POST", r"mcp\.example", r"/rpt/upload")
def upload(r):
    with LOCK:
        uid, q = token_user_id(r.query.get("accessToken")), r.query
        if uid is None:
            return 200, {"result": False, "msg": "accessToken无效"}
        if not q.get("taxNo") or not re.fullmatch(r"\d{4}(0[1-9]|1[0-2])", q.get("period", "")):
            return 200, {"result": False, "msg": "taxNo或period错误"}
        try:
            data = json.loads(r.form().get("data", ""))
        except ValueError:
            return 200, {"result": False, "msg": "data不是JSON"}
        STATE.setdefault("filings", []).append({"user_id": uid, "taxNo": q["taxNo"], "period": q["period"], "source": q.get("source"),
                                                "data": data, "time": time.strftime("%Y-%m-%d %H:%M:%S")})
        return 200, {"result": True, "msg": "申报成功"}


@route("GET", r"mcp\.example", r"/rpt/queryMultiStatus")
def query_status(r):
    with LOCK:
        uid = token_user_id(r.query.get("accessToken"))
        if uid is None:
            return 200, {"result": False, "msg": "accessToken无效"}
        period = r.query.get("period")
        return 200, {"result": True, "rptStatus": {f["period"]: "已申报" for f in STATE.get("filings", [])
                                                   if f["user_id"] == uid and period in (None, "", f["period"])}}
