/*
 * Decides whether a paragraph tag may follow the currently open tags, kept innermost-last in a
 * list used as a stack, and when addTag is set updates that stack in place for the next call.
 */
using System.Linq;
using System.Collections.Generic;
using Paratext.Data;

namespace Paratext.InternalShared
{
    public static class TagValidator
    {
        public static bool IsParagraphTagValid(List<ScrTag> stack, ScrTag tag, bool addTag)
        {
            if (stack.Count == 0)
            {
                if (addTag)
                    stack.Add(tag);
                return true;
            }

            List<string> occurs_under = tag.OccursUnderList;
            if (occurs_under.Count == 0)
                return true;

            for (int i = stack.Count - 1; i >= 0; i--)
            {
                if (occurs_under.Contains(stack[i].Marker))
                {
                    // A match deeper in the stack counts only if the tag just above it ranks no
                    // higher than the new tag; e.g. stack [a, b rank 2], new tag rank 3 under a: b
                    // is dropped, giving [a, tag].
                    if ((stack.Count - 1 == i) || (tag.Rank == 0) || (stack[i + 1].Rank <= tag.Rank))
                    {
                        if (addTag)
                        {
                            if (stack.Count - 1 > i)
                                stack.RemoveRange(i + 1, stack.Count - i - 1);
                            stack.Add(tag);
                        }
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
