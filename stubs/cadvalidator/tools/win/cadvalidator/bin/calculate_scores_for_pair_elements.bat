#!/usr/bin/env python3
# Stand-in for calculate_scores_for_pair_elements.bat of the cadvalidator CAD tool (asfalis module
# folder, tools/win/cadvalidator/bin), which the Report service's CadValidatorExecutor
# .CalculateScoresForPairElements starts to score how well two elements or components match.
# Arguments, each value glued to its option as the executor passes them (-e only for elements):
#   -i<pair property list JSON> [-e<element map XML>] -o<scores JSON> -c<profile INI> -l<log file>
# Input: [{key, valueType, firstValue, secondValue, isEnabled, logicSnippet}]. Output: one
# {propertyKey, score, isCalculated} per key. A key is scored only when isEnabled (a mapping logic
# exists for it); the Ruby snippet itself is not run: the score is computed from the two values,
# 1.0 when equal (or both absent), 0.0 when one side is absent, 1 - |a-b| / max(|a|,|b|) for numbers
# or number lists of one length, else the text similarity ratio. Keys not enabled get score null.
# Exit code 0 on success, 1 on a missing or unreadable input, 2 on bad arguments.
import difflib
import json
import math
import re
import sys
import xml.etree.ElementTree as ET

OPTIONS = {"-i": "input", "-e": "elementMap", "-o": "output", "-c": "profile", "-l": "log"}
REQUIRED = ("input", "output", "profile", "log")
NUMBER = re.compile(r"^[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?$")


def usage(message):
    print("usage: -i<list.json> [-e<map.xml>] -o<scores.json> -c<profile.prm> -l<log>; " + message, file=sys.stderr)
    sys.exit(2)


def parse_args(argv):
    args = {}
    for token in argv:
        name = OPTIONS.get(token[:2])
        if name is None or len(token) == 2:
            usage("bad argument: " + token)
        args[name] = token[2:]
    missing = [n for n in REQUIRED if n not in args]
    if missing:
        usage("missing option(s): " + " ".join(missing))
    return args


def numbers(value):
    parts = [p for p in re.split(r"[\s,;()\[\]]+", value) if p]
    if parts and all(NUMBER.match(p) for p in parts):
        return [float(p) for p in parts]
    return None


def similarity(first, second):
    if first == second:
        return 1.0
    if first is None or second is None:
        return 0.0
    a, b = numbers(first), numbers(second)
    if a is not None and b is not None and len(a) == len(b):
        scale = max(math.hypot(*a), math.hypot(*b))
        return round(max(0.0, 1.0 - math.dist(a, b) / scale), 6) if scale else 1.0
    return round(difflib.SequenceMatcher(None, first, second).ratio(), 6)


def main():
    args = parse_args(sys.argv[1:])
    log = ["calculate_scores_for_pair_elements (stand-in)", "input: " + args["input"], "profile: " + args["profile"]]
    try:
        with open(args["profile"], "rb"):
            pass
        with open(args["input"], encoding="utf-8-sig") as f:
            pairs = json.load(f)
        if not isinstance(pairs, list):
            raise ValueError("the pair property list is not a JSON array")
        if "elementMap" in args:
            maps = ET.parse(args["elementMap"]).getroot().findall(".//{*}ElementMap")
            log.append("element map: %s (%d component pairs)" % (args["elementMap"], len(maps)))
    except (OSError, ValueError, ET.ParseError) as e:
        log.append("error: %s" % e)
        write_log(args["log"], log)
        print("error: %s" % e, file=sys.stderr)
        return 1
    scores = []
    for pair in pairs:
        enabled = bool(pair.get("isEnabled"))
        score = similarity(pair.get("firstValue"), pair.get("secondValue")) if enabled else None
        scores.append({"propertyKey": pair.get("key"), "score": score, "isCalculated": enabled})
        log.append("%s: %s" % (pair.get("key"), score))
    with open(args["output"], "w", encoding="utf-8") as f:
        json.dump(scores, f, ensure_ascii=False)
    log.append("output: " + args["output"])
    write_log(args["log"], log)
    print("scores written: " + args["output"])
    return 0


def write_log(path, lines):
    try:
        with open(path, "w", encoding="utf-8") as f:
            f.write("\n".join(lines) + "\n")
    except OSError:
        pass


if __name__ == "__main__":
    sys.exit(main())
