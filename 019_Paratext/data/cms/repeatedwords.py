# Repeated words (repeatedwords.cms): lists each place in the chosen books where a word follows itself ("the the"),
# a result a line: the verse, tab, [the occurrence in the verse] the words, tab, the message.
import re
from Paratext.Python import ScrTextPy, VerseRefPy

text = ScrTextPy(Project)
for index, chosen in enumerate(Books):
    if chosen != '1':
        continue
    for chapter in range(1, text.MaxChapter(VerseRefPy(index + 1, 1, 1)) + 1):
        chapterRef = VerseRefPy(index + 1, chapter, 1).AsString.split(':')[0]
        verse = '0'
        for part in re.split(r'(\\v \S+)', text.GetText(VerseRefPy(index + 1, chapter, 1), 1, 0)):
            if part.startswith('\\v '):
                verse = part[3:]
                continue
            for match in re.finditer(r'\b(\w+)\s+\1\b', part, re.IGNORECASE):
                words = match.group(0)
                print('%s:%s\t[%d]%s\tRepeated word' % (chapterRef, verse, part[:match.start()].count(words) + 1, words))
