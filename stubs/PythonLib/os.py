# Stand-in for the Python standard library module of this name (IronPython's standard library is served by no package here).
"""The part of the standard library's os module that the program's Python scripts import (os and os.path): the
operating system's functions of the built-in posix (nt on Windows) module."""
import sys
try:
    from posix import *
except ImportError:
    from nt import *

path = type(sys)('os.path')
sys.modules['os.path'] = path
