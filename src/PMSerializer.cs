/*
 * Converts a List<PMProvider> to and from text. The first line is the type's ToString text,
 * followed by one comma-separated line per provider: tag, providerName, className, priority, type,
 * key count, keys, alternative tag count, alternative tags. Any other type gives null from both
 * Serialize and Deserialize, with a log line when PMLogger.DEBUG is set.
 */
using System.Collections.Generic;
using System.Text;

public static class PMSerializer
{
    public static string Serialize(object values)
    {
        // The type must match exactly, so a subclass of List<PMProvider> is not serialized. A null
        // argument throws, because GetType is called on it.
        if (values.GetType() == typeof(List<PMProvider>))
        {
            return SerializePMProviderList(values as List<PMProvider>);
        }
        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("PMSerializer can't serialize unknown type " + values.GetType());
        }
        return null;
    }

    public static T Deserialize<T>(string input) where T : class
    {
        if (typeof(T) == typeof(List<PMProvider>))
        {
            return DeserializePMProviderList(input) as T;
        }

        if (PM.Utils.PMLogger.DEBUG)
        {
            PM.Utils.PMLogger.Log("PMSerializer can't deserialize unknown type " + typeof(T));
        }
        return null;
    }

    private static string SerializePMProviderList(List<PMProvider> providers)
    {
        var s = new StringBuilder();
        // The header is the same Type.ToString text that DeserializePMProviderList compares
        // against.
        s.AppendLine(providers.GetType().ToString());
        for (int i = 0; i != providers.Count; i++)
        {
            // Values are written without quoting, so the layout depends on them containing no
            // commas or line breaks.
            s.Append(providers[i].tag + "," + providers[i].providerName + "," + providers[i].className + "," + providers[i].priority + "," + providers[i].type);
            // Each array is prefixed by its length, so the reader knows where it ends. Two keys
            // and no alternative tags give "...,2,k1,k2,0".
            s.Append("," + providers[i].keys.Length);
            for (int j = 0; j != providers[i].keys.Length; j++)
            {
                s.Append("," + providers[i].keys[j]);
            }
            s.Append("," + providers[i].alternativeTag.Length);
            for (int j = 0; j != providers[i].alternativeTag.Length; j++)
            {
                s.Append("," + providers[i].alternativeTag[j]);
            }
            s.AppendLine();
        }
        return s.ToString();
    }

    private static List<PMProvider> DeserializePMProviderList(string input)
    {
        // Splitting on '\n' leaves '\r' from AppendLine on Windows; Trim handles the header, TrimEnd
        // each data line, and a final empty line is skipped by the length check.
        string[] lines = input.Split('\n');
        List<PMProvider> providers = new List<PMProvider>();
        // A header mismatch gives an empty list rather than null.
        if (typeof(List<PMProvider>).ToString().Trim() != lines[0].Trim())
        {
            if (PM.Utils.PMLogger.DEBUG)
            {
                PM.Utils.PMLogger.Log("PMSerializer can't deserialize unknown type " + typeof(List<PMProvider>));
            }
            return providers;
        }

        for (int i = 1; i != lines.Length; i++)
        {
            string[] data = lines[i].TrimEnd('\r').Split(',');
            // Lines with fewer than six fields are skipped, which includes the trailing empty
            // line.
            if (data.Length >= 6)
            {
                PMProvider newProvider = new PMProvider();
                newProvider.tag = data[0];
                newProvider.providerName = data[1];
                newProvider.className = data[2];
                // Enums were written by name, and Enum.Parse throws on a name it doesn't know.
                newProvider.priority = (PMProviderPriority)System.Enum.Parse(typeof(PMProviderPriority), data[3]);
                newProvider.type = (PMProviderType)System.Enum.Parse(typeof(PMProviderType), data[4]);
                int numOfKeys = 0;
                // An unparseable count is treated as zero.
                if (!int.TryParse(data[5], out numOfKeys))
                {
                    numOfKeys = 0;
                } 
                newProvider.keys = new string[numOfKeys];
                for (int j = 6; j < 6 + numOfKeys; j++)
                {
                    newProvider.keys[j - 6] = data[j];
                }
                int indexOfNumberOfAlternativeTags = 6 + numOfKeys;
                int numberOfAlternativeTags = 0;
                if (!int.TryParse(data[indexOfNumberOfAlternativeTags], out numberOfAlternativeTags))
                {
                    numberOfAlternativeTags = 0;
                }
                newProvider.alternativeTag = new string[numberOfAlternativeTags];
                for (int j = indexOfNumberOfAlternativeTags; j < indexOfNumberOfAlternativeTags + numberOfAlternativeTags; j++)
                {
                    // With 2 keys, the keys are data[6..7], the alternative count is data[8] and
                    // the tags start at data[9]. The +1 skips the count field.
                    newProvider.alternativeTag[j - indexOfNumberOfAlternativeTags] = data[j + 1];
                }
                providers.Add(newProvider);
            }
        }
        return providers;
    }
}
