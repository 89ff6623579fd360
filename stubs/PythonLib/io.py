# Stand-in for the Python standard library module of this name (IronPython's standard library is served by no package here).
"""The part of the standard library's io module that the program's Python scripts import: the built-in _io's
streams and open."""
from _io import *
