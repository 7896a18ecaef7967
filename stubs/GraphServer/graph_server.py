#!/usr/bin/env python3
# Stand-in for the Microsoft Graph service (Office 365), for tries and tests on this machine: a small HTTP server on
# loopback that the real Microsoft.Graph package talks to when setting WELNELIX_GRAPH_URL gives its base address
# (http://127.0.0.1:PORT/v1.0). It keeps, in memory, the tenant's users (read from a JSON file) and for each mailbox its
# mail folders, messages with attachments, contact folders, contacts, calendars and events, and answers Graph's JSON
# shapes (collections with "value" and "@odata.nextLink" paging, $top/$skip/$select, Graph's error object).
# It accepts the tokens of the sign-in stand-in (stubs/StandIn/SignIn.cs, key from WELNELIX_SIGNIN_KEY): the
# application's token reaches every mailbox, a user's token reaches that user's own mailbox (/me).
#
#   python3 stubs/GraphServer/graph_server.py [--port N] [--users FILE]
#
# It prints its base address on the first line of its output; port 0 (the default) takes a free port.
import argparse
import base64
import hashlib
import hmac
import json
import os
import sys
import threading
import uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlencode, urlsplit

APPLICATION = "application"
PAGE_SIZE = 10
WELL_KNOWN_MAIL = [("msgfolderroot", "Top of Information Store"), ("inbox", "Inbox"), ("drafts", "Drafts"),
                   ("sentitems", "Sent Items"), ("deleteditems", "Deleted Items"), ("junkemail", "Junk Email"),
                   ("outbox", "Outbox"), ("archive", "Archive")]
# collection name -> kind of the items it holds
KINDS = {"mailFolders": "mailFolder", "messages": "message", "attachments": "attachment",
         "contactFolders": "contactFolder", "contacts": "contact", "calendars": "calendar", "events": "event"}
# what "childFolders" holds under each folder kind
CHILD_FOLDERS = {"mailFolder": "mailFolder", "contactFolder": "contactFolder"}


class GraphError(Exception):
    def __init__(self, status, code, message):
        super().__init__(message)
        self.status, self.code, self.message = status, code, message


def user_of(token):
    """The user a stand-in token was given to, or None (the same rule as StandIn.SignIn.UserOf)."""
    if not token or not token.startswith("standin."):
        return None
    parts = token[len("standin."):].split(".")
    if len(parts) != 2:
        return None
    try:
        name = base64.b64decode(parts[0]).decode("utf-8")
    except (ValueError, UnicodeDecodeError):
        return None
    key = os.environ.get("WELNELIX_SIGNIN_KEY", "welnelix-stand-in").encode("utf-8")
    signature = hmac.new(key, name.encode("utf-8"), hashlib.sha256).hexdigest()
    return name if hmac.compare_digest(signature, parts[1]) else None


class Mailbox:
    """One user's mail, contacts and calendars: every item with its kind and the id of the item it sits in."""

    def __init__(self, tenant):
        self.tenant = tenant
        self.items = {}
        self.well_known = {}
        root = self.add("mailFolder", None, {"displayName": WELL_KNOWN_MAIL[0][1]})
        self.well_known["msgfolderroot"] = root
        for name, display in WELL_KNOWN_MAIL[1:]:
            self.well_known[name] = self.add("mailFolder", root, {"displayName": display})
        self.contacts_root = self.add("contactFolder", None, {"displayName": "Contacts"})
        self.calendar = self.add("calendar", None, {"name": "Calendar"})

    def add(self, kind, parent, data):
        data = dict(data)
        data["id"] = self.tenant.new_id(kind)
        self.items[data["id"]] = {"kind": kind, "parent": parent, "data": data}
        return data["id"]

    def children(self, kind, parent):
        return [i for i in self.items.values() if i["kind"] == kind and (parent is None or i["parent"] == parent)]


class Tenant:
    def __init__(self, users):
        self.lock = threading.Lock()
        self.counter = 0
        self.users = []
        self.mailboxes = {}
        for user in users:
            self.add_user(user)

    def new_id(self, kind):
        self.counter += 1
        return base64.urlsafe_b64encode(("%s-%06d" % (kind, self.counter)).encode()).decode().rstrip("=")

    def add_user(self, user):
        user = dict(user)
        user.setdefault("userPrincipalName", user.get("mail"))
        user.setdefault("id", str(uuid.uuid5(uuid.NAMESPACE_URL, "user:" + (user["userPrincipalName"] or "").lower())))
        self.users.append(user)
        return user

    def find_user(self, key):
        key = key.lower()
        for user in self.users:
            if key in (user["id"].lower(), (user.get("mail") or "").lower(), (user.get("userPrincipalName") or "").lower()):
                return user
        return None

    def mailbox(self, user):
        if user["id"] not in self.mailboxes:
            self.mailboxes[user["id"]] = Mailbox(self)
        return self.mailboxes[user["id"]]


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    tenant = None

    def log_message(self, format, *args):
        pass

    def do_GET(self):
        self.handle_request("GET")

    def do_POST(self):
        self.handle_request("POST")

    def do_PATCH(self):
        self.handle_request("PATCH")

    def handle_request(self, method):
        length = int(self.headers.get("Content-Length") or 0)
        raw = self.rfile.read(length) if length else b""
        try:
            body = json.loads(raw.decode("utf-8")) if raw else {}
            with self.tenant.lock:
                status, result = self.route(method, body)
        except GraphError as e:
            status, result = e.status, {"error": {"code": e.code, "message": e.message}}
        except ValueError as e:
            status, result = 400, {"error": {"code": "BadRequest", "message": "Unable to read JSON request payload: %s" % e}}
        payload = json.dumps(result).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json; odata.metadata=minimal")
        self.send_header("Content-Length", str(len(payload)))
        self.end_headers()
        self.wfile.write(payload)

    def route(self, method, body):
        url = urlsplit(self.path)
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        segments = [unquote(s) for s in url.path.split("/") if s]
        if not segments or segments[0] != "v1.0":
            raise GraphError(400, "BadRequest", "Invalid version.")
        segments = segments[1:]
        auth = self.headers.get("Authorization") or ""
        caller = user_of(auth[7:] if auth.startswith("Bearer ") else None)
        if caller is None:
            raise GraphError(401, "InvalidAuthenticationToken", "Access token validation failure. Invalid audience.")
        if segments == ["users"] and method == "GET":
            return 200, self.page([dict(u) for u in self.tenant.users], query, "users")
        if len(segments) >= 2 and segments[0] == "me":
            if caller == APPLICATION:
                raise GraphError(400, "BadRequest", "/me request is only valid with delegated authentication flow.")
            user = self.tenant.find_user(caller) or self.tenant.add_user({"displayName": caller, "mail": caller})
            rest = segments[1:]
        elif len(segments) >= 3 and segments[0] == "users":
            user = self.tenant.find_user(segments[1])
            if user is None:
                raise GraphError(404, "Request_ResourceNotFound", "Resource '%s' does not exist or one of its queried reference-property objects are not present." % segments[1])
            if caller != APPLICATION and caller != (user.get("userPrincipalName") or "").lower() and caller != (user.get("mail") or "").lower():
                raise GraphError(403, "ErrorAccessDenied", "Access is denied. Check credentials and try again.")
            rest = segments[2:]
        else:
            raise GraphError(400, "BadRequest", "Resource not found for the segment '%s'." % "/".join(segments))
        return self.mailbox_request(self.tenant.mailbox(user), method, rest, body, query)

    def mailbox_request(self, box, method, rest, body, query):
        current = None  # the item the path has reached; None is the mailbox itself
        i = 0
        while i < len(rest):
            name = rest[i]
            if name == "calendar" and current is None:
                current, i = box.items[box.calendar], i + 1
                continue
            kind = self.collection_kind(current, name)
            if i + 1 == len(rest):
                return self.collection(box, current, name, kind, method, body, query)
            current = self.find(box, current, kind, rest[i + 1])
            i += 2
        if method == "GET":
            return 200, self.select(dict(current["data"]), query)
        if method == "PATCH":
            current["data"].update({k: v for k, v in body.items() if k != "id"})
            return 200, dict(current["data"])
        raise GraphError(405, "Request_BadRequest", "Method not allowed.")

    @staticmethod
    def collection_kind(current, name):
        if name == "childFolders" and current is not None and current["kind"] in CHILD_FOLDERS:
            return CHILD_FOLDERS[current["kind"]]
        allowed = {None: ("mailFolders", "messages", "contactFolders", "contacts", "calendars", "events"),
                   "mailFolder": ("messages",), "message": ("attachments",), "contactFolder": ("contacts",),
                   "calendar": ("events",), "event": ("attachments",)}
        if name not in KINDS or name not in allowed.get(current["kind"] if current else None, ()):
            raise GraphError(400, "BadRequest", "Resource not found for the segment '%s'." % name)
        return KINDS[name]

    @staticmethod
    def container(box, current, name):
        """The item that a collection of the mailbox itself reads from and adds to (None: any)."""
        if current is not None:
            return current["data"]["id"]
        return {"mailFolders": box.well_known["msgfolderroot"], "contactFolders": box.contacts_root,
                "contacts": box.contacts_root, "events": box.calendar}.get(name)

    @staticmethod
    def find(box, current, kind, key):
        if kind == "mailFolder" and current is None and key.lower() in box.well_known:
            return box.items[box.well_known[key.lower()]]
        item = box.items.get(key)
        if item is None or item["kind"] != kind:
            raise GraphError(404, "ErrorItemNotFound", "The specified object was not found in the store.")
        return item

    def collection(self, box, current, name, kind, method, body, query):
        parent = self.container(box, current, name)
        if method == "GET":
            return 200, self.page([self.select(dict(i["data"]), query) for i in box.children(kind, parent)], query, name)
        if method != "POST":
            raise GraphError(405, "Request_BadRequest", "Method not allowed.")
        if kind in ("mailFolder", "contactFolder", "calendar"):
            label = "name" if kind == "calendar" else "displayName"
            if not body.get(label):
                raise GraphError(400, "ErrorInvalidRequest", "The %s of the folder is missing." % label)
            siblings = box.children(kind, parent if kind != "calendar" else None)
            if any((s["data"].get(label) or "").lower() == body[label].lower() for s in siblings):
                raise GraphError(409, "ErrorFolderExists", "A folder with the specified name already exists.")
        if kind == "calendar":
            parent = None
        if parent is None and kind in ("message", "event", "attachment"):
            raise GraphError(400, "BadRequest", "The item must be created in a folder.")
        attachments = body.pop("attachments", None) or []
        item_id = box.add(kind, parent, body)
        for attachment in attachments:
            box.add("attachment", item_id, attachment)
        return 201, dict(box.items[item_id]["data"])

    @staticmethod
    def select(data, query):
        if "$select" not in query:
            return data
        fields = set(query["$select"].split(",")) | {"id", "@odata.type"}
        return {k: v for k, v in data.items() if k in fields}

    def page(self, values, query, name):
        skip = int(query.get("$skip", 0))
        top = int(query.get("$top", 100 if name == "users" else PAGE_SIZE))
        result = {"value": values[skip:skip + top]}
        if skip + top < len(values):
            following = dict(query, **{"$skip": str(skip + top), "$top": str(top)})
            host = self.headers.get("Host") or "%s:%d" % self.server.server_address[:2]
            result["@odata.nextLink"] = "http://%s%s?%s" % (host, urlsplit(self.path).path, urlencode(following))
        return result


def main():
    parser = argparse.ArgumentParser(description="Stand-in for the Microsoft Graph service.")
    parser.add_argument("--port", type=int, default=0)
    parser.add_argument("--users", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "users.json"),
                        help="JSON list of the tenant's users: displayName, mail, userPrincipalName")
    args = parser.parse_args()
    with open(args.users, encoding="utf-8") as f:
        Handler.tenant = Tenant(json.load(f))
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("http://127.0.0.1:%d/v1.0" % server.server_address[1], flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    sys.exit(main())
