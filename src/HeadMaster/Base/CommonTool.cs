/*
 * Small conversion helpers. An extension shortens large numbers with 万 and 亿 suffixes, and
 * HashCodeTool converts int-keyed dictionaries and int lists to non-generic Hashtable and
 * ArrayList values and back. Encode writes dictionary keys and values as strings. Decode parses
 * every element through ToString, so it accepts either strings or boxed numbers.
 */
using System.Collections;
using System.Collections.Generic;

namespace HeadMaster.Base
{
    public static class CommonTool
    {
        public static string ValueToCStr(this int value)
        {
            return ValueToCStr((long)value);
        }

        public static string ValueToCStr(this long value)
        {
            // Every value below 10000, including any negative value, is returned unchanged.
            if (value < 10000) return value.ToString();
            if (value < 100000000)
            {
                // The result is truncated to one decimal place, not rounded. For 123456, wan is 12
                // and 3456 / 1000 gives 3, so the result is "12.3万". For 19999 the result is
                // "1.9万".
                int wan = (int)(value / 10000);
                int wan_tenth = (int)(value % 10000 / 1000);
                return wan + "." + wan_tenth + "万";
            }
            // The same scheme applies at 100000000. For 1550000000, yi is 15 and 50000000 /
            // 10000000 gives 5, so the result is "15.5亿".
            int yi = (int)(value / 100000000);
            int yi_tenth = (int)(value % 100000000 / 10000000);
            return yi + "." + yi_tenth + "亿";
        }
    }

    public class HashCodeTool
    {
        public static Hashtable Encode(Dictionary<int, int> dict)
        {
            Hashtable hashtable = new Hashtable();
            foreach (KeyValuePair<int, int> item in dict)
            {
                // Key and value both become strings, which Decode later parses back.
                hashtable[item.Key.ToString()] = item.Value.ToString();
            }
            return hashtable;
        }

        public static Hashtable Encode(Dictionary<int, float> dict)
        {
            Hashtable hashtable = new Hashtable();
            foreach (KeyValuePair<int, float> item in dict)
            {
                // float.ToString here and float.Parse in the matching Decode both use the current
                // culture, so the text reads back correctly only under the same decimal separator.
                hashtable[item.Key.ToString()] = item.Value.ToString();
            }
            return hashtable;
        }

        public static ArrayList Encode(List<int> list)
        {
            ArrayList arrayList = new ArrayList();
            foreach (int item in list)
            {
                // Items stay boxed ints rather than strings; Decode handles either form.
                arrayList.Add(item);
            }
            return arrayList;
        }

        public static Dictionary<int, int> Decode(Hashtable table)
        {
            Dictionary<int, int> dictionary = new Dictionary<int, int>();
            foreach (DictionaryEntry item in table)
            {
                // int.Parse throws FormatException on any entry that is not an integer. Different
                // keys that parse to the same int, such as "1" and "01", collapse into one entry
                // holding whichever value is enumerated last.
                int key = int.Parse(item.Key.ToString());
                int value = int.Parse(item.Value.ToString());
                dictionary[key] = value;
            }
            return dictionary;
        }

        public static void Decode(Hashtable table, Dictionary<int, int> dict)
        {
            foreach (DictionaryEntry item in table)
            {
                int key = int.Parse(item.Key.ToString());
                int value = int.Parse(item.Value.ToString());
                // Existing keys are overwritten and other keys are left in place. If a parse
                // throws, the entries processed before it have already been written.
                dict[key] = value;
            }
        }

        public static void Decode(Hashtable table, Dictionary<int, float> dict)
        {
            foreach (DictionaryEntry item in table)
            {
                int key = int.Parse(item.Key.ToString());
                float value = float.Parse(item.Value.ToString());
                dict[key] = value;
            }
        }

        public static List<int> Decode(ArrayList array)
        {
            List<int> list = new List<int>();
            foreach (var item in array)
            {
                list.Add(int.Parse(item.ToString()));
            }
            return list;
        }

        public static void Decode(ArrayList array, List<int> list)
        {
            foreach (var item in array)
            {
                // Appends to the given list without clearing it first.
                list.Add(int.Parse(item.ToString()));
            }
        }
    }
}
