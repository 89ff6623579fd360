# Stand-in for the Python standard library module of this name (IronPython's standard library is served by no package here).
"""The part of the standard library's encodings package that the program's Python scripts need: the codec search
function, for UTF-8 (the encoding of the streams the program hands its scripts), with the incremental encoder and
decoder that text streams use."""
import _codecs


class CodecInfo(tuple):
    def __new__(cls, encode, decode, incrementalencoder, incrementaldecoder, name):
        self = tuple.__new__(cls, (encode, decode, None, None))
        self.name = name
        self.encode = encode
        self.decode = decode
        self.incrementalencoder = incrementalencoder
        self.incrementaldecoder = incrementaldecoder
        self.streamreader = self.streamwriter = None
        self._is_text_encoding = True
        return self


class IncrementalEncoder(object):
    def __init__(self, errors='strict'):
        self.errors = errors

    def encode(self, input, final=False):
        return _codecs.utf_8_encode(input, self.errors)[0]

    def reset(self):
        pass

    def getstate(self):
        return 0

    def setstate(self, state):
        pass


class IncrementalDecoder(object):
    """Decodes UTF-8 bytes as they come, keeping a character cut at the end of one piece for the next."""
    def __init__(self, errors='strict'):
        self.errors = errors
        self.buffer = b''

    def decode(self, input, final=False):
        data = self.buffer + input
        text, consumed = _codecs.utf_8_decode(data, self.errors, final)
        self.buffer = data[consumed:]
        return text

    def reset(self):
        self.buffer = b''

    def getstate(self):
        return (self.buffer, 0)

    def setstate(self, state):
        self.buffer = state[0]


def search_function(encoding):
    if encoding.lower().replace('-', '_') in ('utf_8', 'utf8', 'u8'):
        return CodecInfo(_codecs.utf_8_encode, _codecs.utf_8_decode, IncrementalEncoder, IncrementalDecoder, 'utf-8')
    return None


_codecs.register(search_function)
