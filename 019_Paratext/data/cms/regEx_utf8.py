# RegEx Pal's matching engine (run by IronPython from RegExMatchingEngine). The program puts regEx (a Python
# regular expression), data (the text), replacement and the count/extract options into the scope, calls the
# functions below and reads err (empty unless the expression is wrong), result (a list of (start, end) pairs),
# replacements (one text per match) or the text returned by runCountExtractResult.
# Count/extract: CombineDigits writes every run of digits as "#", CombineNonMarkerText writes the text between
# markers as "...", so that like items are counted together.
import re

err = ""
result = []
replacements = []
items = []

def _on(option):
    return int(option) != 0

def _compile():
    global err
    err = ""
    try:
        return re.compile(regEx, re.UNICODE | re.MULTILINE)
    except re.error as e:
        err = str(e)
        return None

def runRegEx():
    global result
    pattern = _compile()
    if pattern is not None:
        result = [(m.start(), m.end()) for m in pattern.finditer(data)]

def runReplacement():
    global result, replacements, err
    pattern = _compile()
    if pattern is None:
        return
    found = list(pattern.finditer(data))
    try:
        replacements = [m.expand(replacement) for m in found]
    except (re.error, IndexError) as e:
        err = str(e)
        return
    result = [(m.start(), m.end()) for m in found]

def runCountExtractInitialize():
    global items
    items = []

def _combine(text):
    if _on(chkCombineNonMarkerText):
        text = "...".join(re.split(r"(\\[A-Za-z0-9]+\*?)", text)[1::2]) if "\\" in text else "..."
    if _on(chkCombineDigits):
        text = re.sub(r"\d+", "#", text, flags=re.UNICODE)
    return text

def runCountExtract():
    pattern = _compile()
    if pattern is not None:
        for m in pattern.finditer(data):
            items.append((_combine(m.group(0)), reference))

def runCountExtractResult():
    if _on(rdoCount):
        order = []
        found = {}
        for text, ref in items:
            if text not in found:
                order.append(text)
                found[text] = []
            found[text].append(ref)
        if _on(chkSort):
            order.sort()
        lines = []
        for text in order:
            line = text + "\t" + str(len(found[text]))
            if _on(chkIncludeReferences):
                line += "\t" + " ".join(found[text])
            lines.append(line)
        return "\n".join(lines)

    lines = []
    seen = set()
    for text, ref in items:
        if _on(chkUnique):
            if text in seen:
                continue
            seen.add(text)
        lines.append(ref + "\t" + text if _on(chkIncludeReferences) else text)
    if _on(chkSort):
        lines.sort()
    return "\n".join(lines)
