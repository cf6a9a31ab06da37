using RaltaRo.ListContent;
using System.Globalization;
using System.Linq;

namespace RaltaRo.Controller
{
    public static class PaletteSearch
    {
        /// <summary>
        /// Returns -1 for no match, 100 for equal, 80 for a prefix, 60 at a word start, 40
        /// mid-word, and 1 to 25 for scattered characters. The first four ignore case and accents
        /// in the current culture.
        /// </summary>
        public static int Score(string query, string text)
        {
            if (string.IsNullOrEmpty(text)) { return -1; }

            CompareInfo info = CultureInfo.CurrentCulture.CompareInfo;
            const CompareOptions Options = CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace;

            if (info.Compare(text, query, Options) == 0) { return 100; }
            if (info.IsPrefix(text, query, Options)) { return 80; }

            //A hit at the start of a word ranks above a hit in the middle of a word.
            int index = info.IndexOf(text, query, Options);
            // An index of 0 would already have been a prefix.
            if (index > 0)
            {
                char previous = text[index - 1];
                return char.IsWhiteSpace(previous) || char.IsPunctuation(previous) || char.IsSeparator(previous) ? 60 : 40;
            }

            //Allows small gaps between the characters, e.g. "nte" finds "notepad".
            string lower = text.ToLowerInvariant();
            string needle = query.ToLowerInvariant();
            int position = 0;
            int gap = 0;
            int last = -1;
            foreach (char character in needle)
            {
                int found = lower.IndexOf(character, position);
                if (found < 0) { return -1; }
                if (last >= 0) { gap += found - last - 1; }
                last = found;
                position = found + 1;
            }
            // For "nte" in "notepad" the letters are at 0, 2 and 3, so the gap is 1 and the score
            // 24. The floor of 1 keeps long gaps a match.
            return Math.Max(1, 25 - gap);
        }

        private static int ScoreItem(PaletteItem item, string[] words)
        {
            int total = 0;
            foreach (string word in words)
            {
                int titleScore = Score(word, item.Title);
                int textScore = Math.Max(Score(word, item.Subtitle), Score(word, item.Keywords));
                // Subtitle and keyword hits count half, and the integer division turns a score of
                // 1 into 0, which is still a match. For example a title equal to one word and a
                // subtitle prefix of the next give 100 + 40.
                int score = Math.Max(titleScore, textScore >= 0 ? textScore / 2 : -1);
                if (score < 0) { return -1; } //All words have to match.
                total += score;
            }
            return total;
        }

        //An empty query shows the items that have a rank, ordered by it.
        //Otherwise the order of the collection is kept when the score is the same.
        public static List<PaletteItem> Filter(IEnumerable<PaletteItem> items, string query, int max = 50)
        {
            // Only spaces split words. A null query behaves like an empty one.
            string[] words = (query ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return items.Where(i => i.Rank >= 0).OrderBy(i => i.Rank).Take(max).ToList();
            }
            return items.Select((item, order) => (item, order, score: ScoreItem(item, words)))
                .Where(x => x.score >= 0)
                .OrderByDescending(x => x.score)
                .ThenBy(x => x.order)
                .Take(max)
                .Select(x => x.item)
                .ToList();
        }
    }
}
