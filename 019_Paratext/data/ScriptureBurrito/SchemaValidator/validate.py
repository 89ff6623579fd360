# coding=utf-8
"""Checks Scripture Burrito metadata (metadata.json) against the parts of the burrito metadata schema the program
writes and reads: validate(stream) reads the JSON text from the stream and raises ValueError naming every place
that does not match, a line each (a line written to a line-buffered stream reaches it at once); it returns quietly
when the metadata is valid."""
import json
import re

_version = re.compile(r'^[0-9]+\.[0-9]+\.[0-9]+$')
_date = re.compile(r'^[0-9]{4}-[0-9]{2}-[0-9]{2}')
_language_tag = re.compile(r'^[A-Za-z]{2,8}(-[A-Za-z0-9]{1,8})*$')
_md5 = re.compile(r'^[0-9a-fA-F]{32}$')
_categories = ('source', 'derived', 'template')


def validate(stream):
    text = stream.read()
    if text.startswith('\ufeff'):
        text = text[1:]
    try:
        metadata = json.loads(text)
    except ValueError as ex:
        raise ValueError('metadata is not JSON: %s\n' % ex)
    problems = []
    _check_metadata(metadata, problems)
    if problems:
        raise ValueError(''.join(problem + '\n' for problem in problems))


def _check_metadata(metadata, problems):
    if not isinstance(metadata, dict):
        problems.append('metadata: must be an object')
        return
    if metadata.get('format') != 'scripture burrito':
        problems.append("format: must be 'scripture burrito'")

    meta = _member(metadata, 'meta', dict, problems)
    if meta is not None:
        _matching(meta, 'version', _version, 'meta.version', problems)
        if meta.get('category') not in _categories:
            problems.append('meta.category: must be one of %s' % ', '.join(_categories))
        _matching(meta, 'dateCreated', _date, 'meta.dateCreated', problems)
        _member(meta, 'defaultLocale', str, problems, 'meta.')

    authorities = _member(metadata, 'idAuthorities', dict, problems)
    for key, authority in (authorities or {}).items():
        if not isinstance(authority, dict) or not isinstance(authority.get('id'), str):
            problems.append('idAuthorities.%s: must be an object with an id' % key)
        else:
            _localized(authority.get('name'), 'idAuthorities.%s.name' % key, problems)

    identification = _member(metadata, 'identification', dict, problems)
    if identification is not None:
        _localized(identification.get('name'), 'identification.name', problems)
        if 'primary' in identification and not isinstance(identification['primary'], dict):
            problems.append('identification.primary: must be an object')

    _member(metadata, 'confidential', bool, problems)

    languages = _member(metadata, 'languages', list, problems)
    if languages is not None and not languages:
        problems.append('languages: must name at least one language')
    for index, language in enumerate(languages or []):
        where = 'languages[%d]' % index
        if not isinstance(language, dict):
            problems.append(where + ': must be an object')
            continue
        _matching(language, 'tag', _language_tag, where + '.tag', problems)
        _localized(language.get('name'), where + '.name', problems)

    burrito_type = metadata.get('type')
    flavor_type = burrito_type.get('flavorType') if isinstance(burrito_type, dict) else None
    if not isinstance(flavor_type, dict) or not isinstance(flavor_type.get('name'), str):
        problems.append('type.flavorType: must be an object with a name')
    elif not isinstance(flavor_type.get('flavor'), dict) or not isinstance(flavor_type['flavor'].get('name'), str):
        problems.append('type.flavorType.flavor: must be an object with a name')

    for key, kind in (('copyright', dict), ('localizedNames', dict), ('agencies', list), ('targetAreas', list),
                      ('relationships', list)):
        if key in metadata and not isinstance(metadata[key], kind):
            problems.append('%s: must be %s' % (key, 'an object' if kind is dict else 'an array'))

    ingredients = _member(metadata, 'ingredients', dict, problems)
    for path, ingredient in (ingredients or {}).items():
        _check_ingredient(path, ingredient, problems)


def _check_ingredient(path, ingredient, problems):
    where = 'ingredients.' + path
    if path.startswith('/') or '\\' in path or '..' in path.split('/'):
        problems.append(where + ': must be a relative path with forward slashes')
    if not isinstance(ingredient, dict):
        problems.append(where + ': must be an object')
        return
    _member(ingredient, 'mimeType', str, problems, where + '.')
    size = ingredient.get('size')
    if not isinstance(size, int) or isinstance(size, bool) or size < 0:
        problems.append(where + '.size: must be a whole number of bytes')
    checksum = ingredient.get('checksum')
    if not isinstance(checksum, dict) or not isinstance(checksum.get('md5'), str) or not _md5.match(checksum['md5']):
        problems.append(where + '.checksum: must hold the md5 of the file')
    scope = ingredient.get('scope')
    if scope is not None and (not isinstance(scope, dict) or
                              not all(isinstance(refs, list) and all(isinstance(r, str) for r in refs) for refs in scope.values())):
        problems.append(where + '.scope: must map books to lists of references')
    if 'role' in ingredient and not isinstance(ingredient['role'], str):
        problems.append(where + '.role: must be a string')


def _member(parent, key, kind, problems, prefix=''):
    value = parent.get(key)
    if not isinstance(value, kind) or (kind is not bool and isinstance(value, bool)):
        problems.append('%s%s: %s' % (prefix, key, 'is missing' if value is None else 'has the wrong type'))
        return None
    return value


def _matching(parent, key, pattern, where, problems):
    value = parent.get(key)
    if not isinstance(value, str) or not pattern.match(value):
        problems.append('%s: %r is not in the expected form' % (where, value))


def _localized(value, where, problems):
    if not isinstance(value, dict) or not value or not all(isinstance(text, str) for text in value.values()):
        problems.append(where + ': must map language tags to texts')
