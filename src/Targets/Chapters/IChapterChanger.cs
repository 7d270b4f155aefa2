/*
 * Exposes an int index and two events, one for start and one for finish, each carrying a pair of
 * ints.
 */
using System;

namespace Targets.Chapters
{
    public interface IChapterChanger
    {
        event Action<int, int> OnChangeChaptersStart;
        event Action<int, int> OnChangeChaptersFinished;

        int index { get; }
    }
}
