# Stand-in for the Python standard library module of this name (IronPython's standard library is served by no package here).
"""The part of the standard library's json module that the program's Python scripts use: load and loads read JSON
text into dicts, lists, strings, numbers, True, False and None; malformed text raises JSONDecodeError (a ValueError)
telling what was expected where."""
import re

_whitespace = re.compile(r'[ \t\n\r]*')
_number = re.compile(r'-?(?:0|[1-9][0-9]*)(\.[0-9]+)?([eE][-+]?[0-9]+)?')
_string_chunk = re.compile(r'[^"\\\x00-\x1f]*')
_escapes = {'"': '"', '\\': '\\', '/': '/', 'b': '\b', 'f': '\f', 'n': '\n', 'r': '\r', 't': '\t'}


class JSONDecodeError(ValueError):
    def __init__(self, msg, doc, pos):
        line = doc.count('\n', 0, pos) + 1
        column = pos - doc.rfind('\n', 0, pos)
        ValueError.__init__(self, '%s: line %d column %d (char %d)' % (msg, line, column, pos))
        self.msg = msg
        self.pos = pos


def load(fp):
    return loads(fp.read())


def loads(s):
    value, end = _value(s, _skip(s, 0))
    end = _skip(s, end)
    if end != len(s):
        raise JSONDecodeError('Extra data', s, end)
    return value


def _skip(s, i):
    return _whitespace.match(s, i).end()


def _value(s, i):
    c = s[i:i + 1]
    if c == '{':
        return _object(s, _skip(s, i + 1))
    if c == '[':
        return _array(s, _skip(s, i + 1))
    if c == '"':
        return _string(s, i + 1)
    for word, value in (('true', True), ('false', False), ('null', None)):
        if s.startswith(word, i):
            return value, i + len(word)
    match = _number.match(s, i)
    if match and match.end() > i:
        text = match.group()
        return (float(text) if match.group(1) or match.group(2) else int(text)), match.end()
    raise JSONDecodeError('Expecting value', s, i)


def _object(s, i):
    result = {}
    if s[i:i + 1] == '}':
        return result, i + 1
    while True:
        if s[i:i + 1] != '"':
            raise JSONDecodeError('Expecting property name enclosed in double quotes', s, i)
        key, i = _string(s, i + 1)
        i = _skip(s, i)
        if s[i:i + 1] != ':':
            raise JSONDecodeError("Expecting ':' delimiter", s, i)
        result[key], i = _value(s, _skip(s, i + 1))
        i = _skip(s, i)
        if s[i:i + 1] == '}':
            return result, i + 1
        if s[i:i + 1] != ',':
            raise JSONDecodeError("Expecting ',' delimiter", s, i)
        i = _skip(s, i + 1)


def _array(s, i):
    result = []
    if s[i:i + 1] == ']':
        return result, i + 1
    while True:
        value, i = _value(s, i)
        result.append(value)
        i = _skip(s, i)
        if s[i:i + 1] == ']':
            return result, i + 1
        if s[i:i + 1] != ',':
            raise JSONDecodeError("Expecting ',' delimiter", s, i)
        i = _skip(s, i + 1)


def _string(s, i):
    start = i - 1
    parts = []
    while True:
        chunk = _string_chunk.match(s, i)
        parts.append(chunk.group())
        i = chunk.end()
        c = s[i:i + 1]
        if c == '"':
            return ''.join(parts), i + 1
        if c != '\\':
            raise JSONDecodeError('Unterminated string starting at', s, start)
        escape = s[i + 1:i + 2]
        if escape == 'u' and re.match(r'[0-9a-fA-F]{4}', s[i + 2:i + 6]):
            parts.append(chr(int(s[i + 2:i + 6], 16)))
            i += 6
        elif escape in _escapes and escape != '':
            parts.append(_escapes[escape])
            i += 2
        else:
            raise JSONDecodeError('Invalid \\escape', s, i)
