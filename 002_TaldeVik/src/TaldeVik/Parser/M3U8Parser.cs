/*
 * Reads an HLS M3U8 playlist and extracts its EXT-X-MEDIA entries as type and name pairs. All
 * other tags and URI lines are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaldeVik.Parser
{
    public class M3U8Media
    {
        public string Type { get; set; }

        public string Name { get; set; }
    }

    public static class M3U8Parser
    {
        /// <summary>
        /// Splits on commas outside double quotes, e.g. NAME="English, US",TYPE=AUDIO gives two
        /// parts; quote characters stay in the parts. The trailing segment is always added, so an
        /// empty string yields one empty entry.
        /// </summary>
        private static List<string> SplitAttributes(string s)
        {
            var result = new List<string>();
            bool inQuotes = false;
            int start = 0;
            for (int j = 0; j < s.Length; j++)
            {
                if (s[j] == '"')
                {
                    inQuotes = !inQuotes;
                }
                else if (s[j] == ',' && !inQuotes)
                {
                    result.Add(s.Substring(start, j - start));
                    start = j + 1;
                }
            }
            result.Add(s.Substring(start));
            return result;
        }

        public static List<M3U8Media> Parse(string data)
        {
            if(data == null)
            {
                // Null input throws; an empty string passes this check but fails the header check,
                // since Split always returns at least one element.
                throw new System.Exception("Can not parse null data");
            }
            string[] lines = data.Replace("\r", string.Empty).Split('\n');
            var output = new List<M3U8Media>();
            if (lines.Any())
            {
                string header = lines[0];

                if (header != "#EXTM3U")
                {
                    // The first line must equal #EXTM3U exactly after carriage returns are
                    // stripped, so leading whitespace or a BOM is rejected.
                    throw new System.InvalidOperationException("The provided URL does not link to a well-formed M3U8 playlist.");
                }

                bool addMedia = false;
                M3U8Media currentMedia = null;

                for (int i = 1; i < lines.Length; i++)
                {
                    string line = lines[i];

                    if (line.StartsWith("#EXT-X-MEDIA:"))
                    {
                        string mediaInfo = line.Substring("#EXT-X-MEDIA:".Length);
                        addMedia = true;
                        currentMedia = new M3U8Media();
                        // Each of these entries are added in [{KEY}={VALUE}] XML like way, meaning
                        //		the line begins with an identifier and all things following the identifier
                        //		are split by ',' where the left is the key and the right is the value.
                        var parts = SplitAttributes(mediaInfo);
                        foreach (var part in parts)
                        {
                            // Splits at the first '=' only, so values that contain '=' stay whole.
                            var keyValue = part.Split(new[] { '=' }, 2);
                            if (keyValue.Any())
                            {
                                // Keys match case-sensitively; GROUP-ID, LANGUAGE and other
                                // attributes are skipped.
                                switch (keyValue[0])
                                {
                                    case "TYPE":
                                        currentMedia.Type = keyValue[1].Trim('"');
                                        break;
                                    case "NAME":
                                        // Names are upper-cased, so NAME="English" is stored as
                                        // ENGLISH.
                                        currentMedia.Name = keyValue[1].Trim('"').ToUpper();
                                        break;
                                }
                            }
                        }
                    }

                    // The flag is set and cleared within the same iteration, so each media line
                    // adds exactly one entry, even when it has no TYPE or NAME (those stay null).
                    if (addMedia)
                    {
                        addMedia = false;
                        output.Add(currentMedia);
                    }
                }
            }

            return output;
        }
    }
}
