/*
 * Parses one ad sequence entry from a name followed by parameters, each starting with a symbol:
 * '@' location, '&' alternative, '$' always-more-games flag, '*' daily limit, '%' percentage and
 * '#' priority. The constructor splits the name at the first separator, fills the fields through
 * the private Get methods and registers the name in AdSequenceReader.usedTags. LimitReached and
 * AdShowed keep a per-day impression counter, and the date for it is stored in PlayerPrefs under
 * keys built from a sequential id.
 */
using System;
using System.Globalization;

using UnityEngine;
using PM.Utils;

//represent one ad in sequence
public class Ad
{
    /// <summary>
    /// Any of these ends the name and each parameter value; symbols that no getter reads still cut
    /// off the preceding value.
    /// </summary>
    private static readonly char[] separatos = new  char[] {'!', '@', '#', '$', '%', '^', '&', '*', '|', '?', '+', '='};
    
    /// <summary>
    /// Counts constructions across all instances; the resulting id forms the PlayerPrefs keys, so
    /// an ad gets the same keys again only when ads are constructed in the same order.
    /// </summary>
    private static int IdPull = 0;
    private int id;
    
    private AdSequenceReader sequence = null;
    
    private string adName = null; //unique name
    private string adLocation = null;
    private string[] adAlternative = null;
    private string adParams = null; //all params
    
    private bool alwaysMoreGames;
    private float percentage;
    private bool forever;
    private int dayLimit;
    private int counter;

    private int priority;

    public Ad(string name, AdSequenceReader sequence) : this(name)
    {
        // An entry named EMPTY, in any letter case, is not linked to its sequence, so it reports
        // Variant as unrecognized and adds no impressions.
        if (name.ToUpper() != "EMPTY")
            this.sequence = sequence;
    }

    public Ad(string name)
    {
        id = IdPull;
        IdPull++;
        counter = 0;

        // For Banner@top#2*3 the name is Banner and the params are @top#2*3, which give location
        // top, priority 2, a daily limit of 3 and forever false.
        int paramsStart = name.IndexOfAny(separatos);
        if (paramsStart == -1)
        {
            adName = name;
            adParams = string.Empty;
            adAlternative = null;
            adLocation = string.Empty;
            alwaysMoreGames = false;
            percentage = 0f;
            forever = false;
            dayLimit = -1;
            priority = -1;
        }
        else
        {
            adName = name.Substring(0, paramsStart);
            adParams = name.Substring(paramsStart);
            adLocation = string.Empty;
            adAlternative = null;
            alwaysMoreGames = false;
            percentage = 0f;
            forever = false;
            dayLimit = -1;
            priority = -1;

            alwaysMoreGames = GetAlwaysMoreGames();
            adLocation = GetLocation();
            adAlternative = GetAlternatives();
            forever = GetForeverSymbol(out dayLimit);
            percentage = GetPercentage();
            priority = GetPriority();
        }

        if (!AdSequenceReader.usedTags.Contains(adName))
        {
            if (PMLogger.DEBUG)
                PMLogger.Log("USED TAG == " + adName);
            AdSequenceReader.usedTags.Add(adName);
        }
    }
    
#region Getters - publics
    public string Name
    {
        get
        {
            return this.adName;
        }
    }

    public string Location
    {
        get
        {
            return this.adLocation;
        }
    }

    public string Params
    {
        get
        {
            return this.adParams;
        }
    }

    public string[] Alternative
    {
        get
        {
            return this.adAlternative;
        }
    }

    public bool AlwaysMoreGames
    {
        get
        {
            return this.alwaysMoreGames;
        }
    }

    public float Percentage
    {
        get
        {
            return this.percentage;
        }
    }

    public bool Forever
    {
        get
        {
            return this.forever;
        }
    }

    public string Variant
    {
        get
        {
            if(sequence == null)
            {
                return "unrecognized";
            }
            else return sequence.Variant;
        }
    }

    public int Priority
    {
        get { return priority; }
        // Only a priority of 0 can change, and only to -1; any other request is ignored and, when
        // PMLogger.DEBUG is set, logged.
        set 
        {
            if (priority == 0 && value == -1)
                priority = value;
            else if(PMLogger.DEBUG)
                PMLogger.Log("PM Ad class: impossible to change priority from " + priority + " to " + value);
        }
    }

    public bool IsActive
    {
        get
        {
            // Clear nulls the name, which turns the ad inactive.
            return !string.IsNullOrEmpty(Name);
        }
    }
    #endregion

    public bool LimitReached()
    {
        // A negative limit means unlimited; -1 is the default when no '*' value parses.
        if (dayLimit < 0)
            return false;

        // IsSameDay stores today's date whenever it returns false, so on a new day the counter
        // restarts at 0.
        if (IsSameDay())
            return dayLimit <= counter;

        counter = 0;
        return false;
    }

    public void AdShowed()
    {
        // A priority of 0 becomes -2 after the first impression, and the Priority setter then
        // refuses to change it.
        if (priority == 0)
            priority = -2;

        if (dayLimit >= 0)
        {
            // The first impression of a new day sets the counter to 1, because IsSameDay has just
            // stored the new date.
            if (IsSameDay())
                counter++;
            else
                counter = 1;
        }

        if (sequence != null)
            sequence.ImpressionCounter++;
    }

    private bool IsSameDay()
    {
        // The -1 defaults make an ad whose date was never saved count as a new day.
        if (PlayerPrefs.GetInt("PM_SEQ_" + id + "_Y", -1) == DateTime.Today.Year
            && PlayerPrefs.GetInt("PM_SEQ_" + id + "_M", -1) == DateTime.Today.Month
            && PlayerPrefs.GetInt("PM_SEQ_" + id + "_D", -1) == DateTime.Today.Day)
        {
            Debug.Log(DateTime.Today.Year + "." + DateTime.Today.Month + "." + DateTime.Today.Day);
            return true;
        }

        SaveDay();
        return false;
    }

    private void SaveDay()
    {
        PlayerPrefs.SetInt("PM_SEQ_" + id + "_Y", DateTime.Today.Year);
        PlayerPrefs.SetInt("PM_SEQ_" + id + "_M", DateTime.Today.Month);
        PlayerPrefs.SetInt("PM_SEQ_" + id + "_D", DateTime.Today.Day);
    }

    private int GetParamEnd(int symbolIndex)
    {
        int end = adParams.IndexOfAny(separatos, symbolIndex + 1);
        if (end == -1)
            end = adParams.Length;
        return end;
    }

    private int GetPriority()
    {
        int symbolIndex = adParams.IndexOf('#');
        if (symbolIndex == -1)
            return -1;

        int end = GetParamEnd(symbolIndex);
        int result;
        // A '#' followed by no number, as in #x, gives priority 0 instead of -1.
        if (!int.TryParse(adParams.Substring(symbolIndex + 1, end - symbolIndex - 1), out result))
            result = 0;
        return result;
    }

    private bool GetForeverSymbol(out int dayLimit)
    {
        dayLimit = -1;
        int symbolIndex = adParams.IndexOf('*');
        if (symbolIndex == -1)
            return false;

        int end = GetParamEnd(symbolIndex);
        // Returns true only when '*' has no valid number after it, which leaves the limit at -1;
        // *5 gives a limit of 5 and returns false.
        if (!int.TryParse(adParams.Substring(symbolIndex + 1, end - symbolIndex - 1), out dayLimit))
        {
            dayLimit = -1;
            return true;
        }
        return false;
    }

    private bool GetAlwaysMoreGames()
    {
        return adParams.IndexOf('$') != -1;
    }

    private string GetLocation()
    {
        int symbolIndex = adParams.IndexOf('@');
        if (symbolIndex == -1)
            return string.Empty;

        int end = GetParamEnd(symbolIndex);
        return adParams.Substring(symbolIndex + 1, end - symbolIndex - 1);
    }

    private float GetPercentage()
    {
        float result = 0f;
        int symbolIndex = adParams.IndexOf('%');
        if (symbolIndex != -1)
        {
            int end = GetParamEnd(symbolIndex);
            // For example, %25 becomes 0.25; values outside 0 to 100 or unparseable text give 0.
            if (!float.TryParse(adParams.Substring(symbolIndex + 1, end - symbolIndex - 1), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                result = 0f;
        }

        if (result < 0f || result > 100f)
            result = 0f;

        return result / 100f;
    }

    private string[] GetAlternatives()
    {
        // The first pass counts '&' markers to size the array; the second reads each value up to
        // the next separator, so &a&b yields a and b.
        int count = 0;
        int index = adParams.IndexOf('&');
        while (index != -1)
        {
            count++;
            index = adParams.IndexOf('&', index + 1);
        }

        string[] alternatives = new string[count];
        int searchFrom = 0;
        for (int i = 0; i != alternatives.Length; i++)
        {
            int symbolIndex = adParams.IndexOf('&', searchFrom);
            if (symbolIndex == -1)
            {
                alternatives[i] = string.Empty;
            }
            else
            {
                int end = GetParamEnd(symbolIndex);
                alternatives[i] = adParams.Substring(symbolIndex + 1, end - symbolIndex - 1);
            }
            searchFrom = symbolIndex + 1;
        }
        return alternatives;
    }

    public void Clear()
    {
        adName = null;
        adLocation = null;
        adParams = null;
        adAlternative = null;
    }

} //Ad class end
