#!/usr/bin/env python3
"""Builds the theme bundles (StreamingAssets/<type>/<source>, stubs/server/themes/) and the activity bundle, and
writes the served JSON files with urls for BASE. Run from anywhere: python3 stubs/server/make_bundles.py [BASE]
A bundle is a zip of assets named like Unity asset paths (stubs/UnityEngine/PlatformNet.cs); images are one
blank 1x1 PNG. Fixed timestamps and order, so the output is the same on every run."""
import base64, hashlib, json, os, sys, zipfile

BASE = sys.argv[1] if len(sys.argv) > 1 else "http://127.0.0.1:8765/"
ROOT = os.path.normpath(os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", ".."))
SERVER = os.path.join(ROOT, "stubs", "server")
PNG = base64.b64decode("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==")
FONT = "theme_font.ttf"
FONT_CONFIG = {
    "StatusBar": {"color": "FFFFFF", "gradient": "FFFFFF,E0E0E0", "shadow": "00000080,1,-1", "font": FONT, "fontSize": 36},
    "NavigationBar": {"color": "FFFFFF", "gradient": "", "shadow": "", "font": FONT, "fontSize": 28},
}
SKU = "com.solitaire.holiday_pack"
VALID_UNTIL = "2030-12-31 23:59:59"


def write_zip(path, entries):
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with zipfile.ZipFile(path, "w", zipfile.ZIP_STORED) as z:
        for name, data in entries:
            z.writestr(zipfile.ZipInfo(name, (2026, 1, 1, 0, 0, 0)), data)


def theme_entries(theme_id):
    """The assets the themed children ask for; the id's digits 1-2 give the type (0 main theme: all parts)."""
    kind = theme_id[1:3]
    files = ["Backdrop/desk.jpg", "Backdrop/Thumb/desk.png"] if kind in ("00", "01") else []
    if kind in ("00", "02"):
        files += ["CardFace/card_%d%s.png" % (n, s) for n in range(1, 14) for s in "dchs"]
    if kind in ("00", "03"):
        files.append("CardBack/cardback.png")
    if kind == "00":
        files += ["StatusBar/Background/bg.png", "Navigation/Background/bg.png", "AutoCollect/autocollect.png"]
        files += ["Navigation/Button/%s.png" % b for b in ("game", "hint", "theme", "undo")]
        files += ["other/%s.png" % o for o in ("deck_banned", "deck_recycle", "foundation", "tableau")]
    entries = [(f, PNG) for f in files]
    if kind == "00":
        entries += [("Font/config.json", json.dumps(FONT_CONFIG, indent=1)), ("Font/" + FONT, b"placeholder font")]
    return [("Assets/Theme/%s/%s" % (theme_id, f), data) for f, data in entries]


def text(name, value):
    return {"name": name, "rect": {"sizeDelta": [400, 60]}, "components": [{"UnityEngine.UI.Text": {"text": value}}]}


def buy_button(name, path, label, when_bought):
    """Buys the pack through the host (OnClickCallback); DoActionOn reacts once the sku is bought. path: from the root."""
    rewards = json.dumps([{"category": "coin", "count": 5000}, {"category": "theme", "id": 1030001}])
    return {"name": name, "rect": {"sizeDelta": [400, 120]}, "components": [
        {"UnityEngine.UI.Image": {}},
        {"UnityEngine.UI.Button": {"onClick": [{"target": path, "component": "OnClickCallback", "method": "OnClickIap"}]}},
        {"OnClickCallback": {"parameters": [{"name": "skuid", "value": SKU}, {"name": "rewards", "value": rewards}]}},
        {"DoActionOn": {"events": ["NotSkuNotBought"], "eventsParams": [json.dumps({"skuids": [SKU]})], "actions": [when_bought]}},
        {"Upload101On": {"events": ["OnStart", "OnClicked"], "statistics": [stat("solitaire_eventgift_show"), stat("solitaire_pay_click")]}}],
        "children": [text("Text", label)]}


def stat(operation_code):
    """Upload101On statistics entry: entrance "2" (opened from a custom scene), tab the sku."""
    return {"operationCode": operation_code, "statisticsObject": "", "entrance": "2", "tab": SKU}


def activity_bundle():
    dismiss = {"onClick": [{"target": "", "component": "DialogController", "method": "Dismiss"}]}
    close = {"name": "ButtonClose", "rect": {"sizeDelta": [80, 80]}, "components": [{"UnityEngine.UI.Button": dismiss}]}
    countdown = text("TextCountDown", "")
    countdown["components"].append({"TextCountDownControl": {"text": "TextCountDown", "endDateString": VALID_UNTIL}})
    summary = {"name": "ActivitySummary", "rect": {"anchorMin": [0, 0], "anchorMax": [1, 1], "sizeDelta": [0, 0]},
               "components": [{"DialogController": {}}],
               "children": [text("Text", "Holiday Pack: 5000 coins and a card back"),
                            buy_button("ButtonBuy", "ButtonBuy", "Buy", "DeactivateButton"), close, countdown]}
    promotion = buy_button("ActivityMenuPromotion", "", "Holiday Pack", "DestroyGameObject")
    chest_tag = {"name": "ActivityChestTag", "rect": {"sizeDelta": [200, 60]}, "children": [text("Text", "COINS x2")]}
    return [("Assets/Activity/%s.prefab" % p["name"], json.dumps(p, indent=1)) for p in (summary, promotion, chest_tag)]


def write_json(name, value):
    with open(os.path.join(SERVER, name), "w") as f:
        f.write(json.dumps(value) + "\n")


def main():
    for theme_id in ("1000000", "1000001", "1010001", "1010002", "1020001", "1030001"):
        write_zip(os.path.join(ROOT, "StreamingAssets", str(int(theme_id[1:3])), str(int(theme_id[3:]))), theme_entries(theme_id))

    stores = {"Backdrop": ("2010001", "50"), "CardFace": ("2020001", "100"), "CardBack": ("2030001", "80")}
    for type_name, (theme_id, price) in stores.items():
        write_zip(os.path.join(SERVER, "themes", theme_id + ".bundle"), theme_entries(theme_id))
        with open(os.path.join(SERVER, "themes", theme_id + ".png"), "wb") as f:
            f.write(PNG)
        item = {"contentInfo": {"name": type_name + " " + theme_id, "pkgname": "com.solitaire." + theme_id, "price": price,
                                "preview": BASE + "themes/" + theme_id + ".png", "downurl": BASE + "themes/" + theme_id + ".bundle"}}
        write_json("theme_store_%s.json" % type_name, {key: {"contents": [item]} for key in ("list_hot", "list_new", "list_all")})

    bundle = os.path.join(SERVER, "activity", "activity.bundle")
    write_zip(bundle, activity_bundle())
    with open(bundle, "rb") as f:
        md5 = hashlib.md5(f.read()).hexdigest()
    write_json("activity.json", {
        "valid_since": "2026-01-01 00:00:00", "valid_until": VALID_UNTIL,
        "asset_bundle": {"file_name": "activity.bundle", "url": BASE + "activity/activity.bundle", "md5": md5},
        "summary": {"prefab_name": "ActivitySummary"},
        "game_menu": {"prefab_name": "ActivityMenuPromotion", "precheck": {"function": "SkuNotBought", "params": {"skuids": [SKU]}}},
        "video_chest_on_win": {"prefab_name": "ActivityChestTag", "coin_times": 2,
                               "precheck": {"function": "AlwaysTrue", "params": {}}}})
    write_json("version.json", {"version_number": 100, "version_name": "1.0.0", "url": BASE,
                                "detail": "Version 1.0.0\n- Holiday pack\n- Bug fixes"})


main()
