/*
 * Loads one language column of a CSV resource into a static key-to-text table. Lookups return the
 * key itself when it is absent. Prepare must run before lookups give translations, and it replaces
 * the whole table. LocalizeFormat also applies string.Format, then resolves [n|one|few|many]
 * plural blocks by the last digits of argument n.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Base.Configs;
using DeadlyRun.Utils;
using UnityEngine;

public class L10n : GameGlobalMonoBehaviour<L10n>
{
    private const string LocKitName = "l10n_new";
    private static string language;
    private const string DefaultLanguage = "English";

    /// <summary>
    /// All instances share this table. Prepare clears and refills it, and the last row wins on
    /// duplicate keys.
    /// </summary>
    private static IDictionary<string, string> texts = new Dictionary<string, string>();

    public static List<SystemLanguage> Languages
    {
        get
        {
            var list = new List<SystemLanguage>();
            list.Add(SystemLanguage.English);
            list.Add(SystemLanguage.Russian);
            list.Add(SystemLanguage.Ukrainian);
            
            return list;
        }
    }

    public void Prepare(SystemLanguage lang)
    {
        language = lang.ToString();
        texts.Clear();
        
        var csv = FileUtils.ReadFileFromResources(LocKitName);

        // An escaped comma \, is hidden as a placeholder so the cell split below keeps it, and it
        // is restored in each cell afterwards.
        csv = csv.Replace("\\,", "\\comma");
        // Splitting on both \n and \r with empty entries removed handles CRLF endings and skips
        // blank lines.
        string[] lines = csv.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        // In the header row, column positions choose each row's cell.
        var headers = lines[0].Split(new[] { ',' }).ToList();
        // An unknown language, such as German, falls back to English.
        if (!headers.Contains(language))
        {
            Debug.Log(string.Format("There is no localization for {0} language in LocKit, using default {1} language",
                language,
                DefaultLanguage));
            language = DefaultLanguage;
        }
        var languageIndex = headers.IndexOf(language);
        for (int i = 1; i < lines.Length; i++)
        {
            var values = lines[i].Split(new[] { ',' });
            for (int j = 0; j < values.Length; j++)
            {
                values[j] = values[j].Replace("\\comma", ",");
            }
            var key = values[0];
            texts[key] = values[languageIndex];
        }
        Debug.Log(string.Format("{0} localization loaded", language)); 
    }

    public static string Localize(string key)
    {
	    // Keys are stored with a literal backslash-n. Real newlines in the key are escaped before
	    // lookup, and literal backslash-n in the text becomes a real newline after.
	    key = key.Replace("\n", "\\n");
        string text = (texts.ContainsKey(key) ? (texts[key]) : key);
        
        	text = text.Replace("\\n", "\n");
        	
	    return text;
    }
    
    public static string LocalizeFormat(string key, params object[] args)
    {
	    // Unlike Localize, this does no newline conversion. The text (or the key) is formatted
	    // first, so plural blocks may contain substituted values.
	    var text = string.Format(texts.ContainsKey(key) ? (texts[key]) : key, args);
	    // Matches [digit|single|plural2] or [digit|single|plural2|plural5]. With three parts,
	    // plural5 falls back to plural2.
	    var rx = new Regex(@"\[(?<ref>\d)\|(?<single>.*?)\|(?<plural2>.*?)(?:\|(?<plural5>.*?)\]|\])", RegexOptions.Singleline | RegexOptions.IgnoreCase);
	    // Each pass resolves the first block and replaces every identical copy of it, until none
	    // remain.
	    while (true)
	    {
		    var matchCollection = rx.Matches(text);
		    if (matchCollection.Count > 0)
		    {
			    var match = matchCollection[0];
			    var argNumberString = match.Groups["ref"].Value;
			    var singleString = match.Groups["single"].Value;
			    var plural2String = match.Groups["plural2"].Success ? match.Groups["plural2"].Value : singleString;
			    var plural5String = match.Groups["plural5"].Success ? match.Groups["plural5"].Value : plural2String;
			    int argNumber;
			    if (!int.TryParse(argNumberString, out argNumber))
			    {
				    Debug.LogError(string.Format("Cannot parse argument number in plural forms construction {0}, {1}. Replacing with plural5 form.", match.Value, argNumberString));
				    text = text.Replace(match.Value, match.Result(plural5String));
				    continue;
			    }
			    if (args.Length <= argNumber)
			    {
				    Debug.LogError(string.Format("Not enough parameters in localized string. Number of parameters is {0}, but argNumber is {1} in plural forms construction {2}. Replacing with plural5 form.", args.Length, argNumber, match.Value));
				    text = text.Replace(match.Value, match.Result(plural5String));
				    continue;
			    }
			    var argNum = 0;
			    // The argument must print as an integer, so 2.5 or text gives plural5.
			    if (!int.TryParse(args[argNumber].ToString(), out argNum))
			    {
				    Debug.LogError(string.Format("Cannot parse argument {0}, which is {1}. Problem in plural forms construction {2}. Replacing it with plural5 form.", argNumber, args[argNumber], match.Value));
				    text = text.Replace(match.Value, match.Result(plural5String));
				    continue;
			    }
			    // Last two digits from 11 to 19 take plural5, as 12 and 112 do.
			    argNum %= 100;
			    if (argNum > 10 && argNum < 20)
			    {
				    text = text.Replace(match.Value, match.Result(plural5String));
				    continue;
			    }
			    // Otherwise the last digit decides: 23 gives plural2, 21 gives single, and 25 or
			    // 20 gives plural5.
			    argNum %= 10;
			    if (argNum > 1 && argNum < 5)
			    {
				    text = text.Replace(match.Value, match.Result(plural2String));
				    continue;
			    }
			    if (argNum == 1)
			    {
				    text = text.Replace(match.Value, match.Result(singleString));
				    continue;
			    }
				text = text.Replace(match.Value, match.Result(plural5String));
		    }
		    else
		    {
			    break;
		    }
	    }

	    return text;
    }
}

/// <summary>
/// L10n's lookups called on the key, as "key".Localize().
/// </summary>
public static class L10nExtensions
{
    public static string Localize(this string key) => L10n.Localize(key);

    public static string LocalizeFormat(this string key, params object[] args) => L10n.LocalizeFormat(key, args);
}
