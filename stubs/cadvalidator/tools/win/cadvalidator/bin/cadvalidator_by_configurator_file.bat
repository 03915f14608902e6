#!/usr/bin/env python3
# Stand-in for cadvalidator_by_configurator_file.bat of the cadvalidator CAD tool (asfalis module
# folder, tools/win/cadvalidator/bin), which the Report service's CadValidatorExecutor.UpdatePreview
# starts to make a new configurator file from a preview's initial one under the current settings.
# Arguments, each value glued to its option as the executor passes them:
#   -i<input configurator JSON> -o<output configurator JSON> -c<profile INI> -l<log file>
# It reads the input file and the profile ([GEOMDIFF] CustomizeFolder), takes each element type's
# execution_type from <CustomizeFolder>/customize_table.csv when that file is there, and writes the
# input's data back with every list the import reads present (empty when missing). It re-runs no
# CAD comparison: pairs and results are carried through.
# Exit code 0 on success, 1 on a missing or unreadable input, 2 on bad arguments.
import csv
import json
import os
import sys

OPTIONS = {"-i": "input", "-o": "output", "-c": "profile", "-l": "log"}


def usage(message):
    print("usage: -i<configurator.json> -o<output.json> -c<profile.prm> -l<log>; " + message, file=sys.stderr)
    sys.exit(2)


def parse_args(argv):
    args = {}
    for token in argv:
        name = OPTIONS.get(token[:2])
        if name is None or len(token) == 2:
            usage("bad argument: " + token)
        args[name] = token[2:]
    missing = [o for o, n in OPTIONS.items() if n not in args]
    if missing:
        usage("missing option(s): " + " ".join(missing))
    return args


def read_text(path):
    with open(path, "rb") as f:
        data = f.read()
    try:
        return data.decode("utf-8-sig")
    except UnicodeDecodeError:
        return data.decode("latin-1")


def read_profile(path):
    """INI sections and keys, both matched without regard to case as the executor writes them."""
    profile, section = {}, ""
    for line in read_text(path).splitlines():
        line = line.strip()
        if line.startswith("[") and line.endswith("]"):
            section = line[1:-1].strip().upper()
        elif "=" in line and not line.startswith((";", "#")):
            key, value = line.split("=", 1)
            profile.setdefault(section, {})[key.strip().upper()] = value.strip()
    return profile


def fill(obj, *keys):
    for key in keys:
        if obj.get(key) is None:
            obj[key] = []


def complete(data):
    """Puts in every list that the Report's import reads without a null check."""
    fill(data, "componentPairs", "elementPairs", "instancePairs", "geomDiffResults", "brepAttrResults",
         "groupingResults", "elementTypeSettings", "executionProperties", "validationSettings")
    for side in ("firstModel", "secondModel"):
        model = data.get(side)
        if model is None:
            continue
        fill(model, "components", "elements", "instances")
        for element in model["elements"]:
            fill(element, "properties")
        for instance in model["instances"]:
            fill(instance, "properties", "childInstanceAliasIndexes")
    for pair in data["elementPairs"] + data["instancePairs"]:
        fill(pair, "propertyResults")
    for grouping in data["groupingResults"]:
        fill(grouping, "candidatePairs")


def apply_customize_table(data, table_path, log):
    """Element type rows (property empty or "-") set that type's executionType; an empty cell is not compared."""
    with open(table_path, encoding="utf-8-sig", newline="") as f:
        rows = list(csv.DictReader(f))
    settings = data["elementTypeSettings"]
    by_type = {s.get("elementType"): s for s in settings}
    for row in rows:
        element_type = (row.get("element_type") or "").strip()
        if not element_type or (row.get("property") or "").strip() not in ("", "-"):
            continue
        execution_type = (row.get("execution_type") or "").strip() or "not_compare"
        if element_type in by_type:
            by_type[element_type]["executionType"] = execution_type
        else:
            by_type[element_type] = {"elementType": element_type, "executionType": execution_type}
            settings.append(by_type[element_type])
        log.append("element type %s: %s" % (element_type, execution_type))


def main():
    args = parse_args(sys.argv[1:])
    log = ["cadvalidator_by_configurator_file (stand-in)", "input: " + args["input"], "profile: " + args["profile"]]
    try:
        profile = read_profile(args["profile"])
        data = json.loads(read_text(args["input"]))
        if not isinstance(data, dict):
            raise ValueError("the configurator file is not a JSON object")
        complete(data)
        customize_folder = profile.get("GEOMDIFF", {}).get("CUSTOMIZEFOLDER")
        if customize_folder:
            table_path = os.path.join(customize_folder, "customize_table.csv")
            if os.path.isfile(table_path):
                log.append("customize table: " + table_path)
                apply_customize_table(data, table_path, log)
    except (OSError, ValueError) as e:
        log.append("error: %s" % e)
        write_log(args["log"], log)
        print("error: %s" % e, file=sys.stderr)
        return 1
    with open(args["output"], "w", encoding="utf-8") as f:
        json.dump(data, f, ensure_ascii=False)
    log.append("output: " + args["output"])
    write_log(args["log"], log)
    print("configurator file written: " + args["output"])
    return 0


def write_log(path, lines):
    try:
        with open(path, "w", encoding="utf-8") as f:
            f.write("\n".join(lines) + "\n")
    except OSError:
        pass


if __name__ == "__main__":
    sys.exit(main())
