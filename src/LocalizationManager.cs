/*
 * Registers with I2 Localization as a parameter manager and expands nested "{[term]}" references
 * inside translations, substituting each inner term's translation recursively.
 * HighlightTermsInText and ReplaceSuffixByLocale read and overwrite static Localize state
 * (CallBackTerm, MainTranslation, CurrentLocalizeComponent), so they depend on that state
 * describing the component being localized. Highlighting wraps term text in TextMeshPro color tags
 * and adds a category sprite for five categories. A generic Locations sprite is then swapped for a
 * location-specific icon. Suffix handling puts a space before a trailing colon when the language
 * is French.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class LocalizationManager : MonoBehaviour, IMPTService, ILocalizationParamsManager
{
    private List<string> _categories;

    /// <summary>
    /// Compares the current language name to the literal "French"; any other name, or a differently
    /// spelled one, disables the extra space.
    /// </summary>
    public static bool IsNeedAddSpaceToSuffix => I2.Loc.LocalizationManager.CurrentLanguage == "French";

    public LocalizationManager Init()
    {
        // Registration happens before LocalizeAll(true), so the forced relocalization already
        // routes parameters through GetParameterValue.
        I2.Loc.LocalizationManager.ParamManagers.Add(this);
        I2.Loc.LocalizationManager.LocalizeAll(true);
        return this;
    }

    public virtual string GetParameterValue(string locParam)
    {
        // Unknown terms yield null rather than a fallback string.
        var hasTerm = I2.Loc.LocalizationManager.GetTermsList().Contains(locParam);
        var shortTranslation = hasTerm ? I2.Loc.LocalizationManager.GetTermTranslation(locParam) : null;

        // Only text containing both markers is expanded; anything else is returned unchanged,
        // including null.
        if (shortTranslation != null && shortTranslation.Contains("{[") && shortTranslation.Contains("]}"))
        {
            return GetFinalTranslation(shortTranslation);
        }

        return shortTranslation;
    }

    private string GetFinalTranslation(string source)
    {
        // Takes the first reference: for "A {[x]} B", beginIdx = 2 + 2 = 4, endIdx = 5, so
        // findTerm is "x".
        var beginIdx = source.IndexOf("{[", 0, StringComparison.Ordinal) + 2;
        var endIdx = source.IndexOf("]}", beginIdx, StringComparison.Ordinal);
        var findTerm = source.Substring(beginIdx, endIdx - beginIdx);

        var findedTranslation = I2.Loc.LocalizationManager.GetTranslation(findTerm);
        // Replace swaps every copy of this same reference at once; the recursive call then handles
        // the remaining references, including any brought in by the inserted translation.
        var finalTranslation = source.Replace("{[" + findTerm + "]}", findedTranslation);

        if (finalTranslation.Contains("{[") && finalTranslation.Contains("]}"))
        {
            return GetFinalTranslation(finalTranslation);
        }

        return finalTranslation;
    }

    /// <summary>
    /// Follows a chain of terms whose whole translation is exactly one reference and returns the
    /// last term in it. If A translates to "{[B]}" and B to "Hello", the result is B; a missing
    /// term or mixed text stops the chain at the current term.
    /// </summary>
    public static string GetLatestNestedTerm(string term)
    {
        var hasTerm = I2.Loc.LocalizationManager.GetTermsList().Contains(term);
        var shortTranslation = hasTerm ? I2.Loc.LocalizationManager.GetTermTranslation(term) : null;

        if (shortTranslation == null)
        {
            return term;
        }
        else
        {
            if (shortTranslation.StartsWith("{[") && shortTranslation.EndsWith("]}"))
            {
                // Strips the two-character markers from each end: "{[B]}" has length 5, so
                // Substring(2, 1) gives "B".
                return GetLatestNestedTerm(shortTranslation.Substring(2, shortTranslation.Length - 2 - 2));
            }
            else
            {
                return term;
            }
        }
    }

    /// <summary>
    /// Has two modes. If the term's own category is highlighted (Research only when the term lacks
    /// "_desc"), the whole translation is wrapped. Otherwise, colors are injected before every
    /// embedded reference found in the text.
    /// </summary>
    public void HighlightTermsInText()
    {
        var callBackTerm = Localize.CallBackTerm;

        var translate = Localize.MainTranslation;
        if (translate == null)
        {
            return;
        }

        var arrWithCategory = Localize.CallBackTerm.Split('/');
        if (arrWithCategory.Length == 0)
        {
            Debug.LogError("Incorrect Term: " + callBackTerm + "|" + translate);
            Localize.MainTranslation = string.Empty;
            return;
        }

        var category = arrWithCategory.First();
        // Example: "Locations/location.islands" is wrapped as a color tag plus Locations sprite,
        // text and "</color>", and the sprite then becomes LocationIslands.
        if (category == "Construction" || category == "Stuff" || category == "ResourceZones" || category == "Locations" || (category ==  "Research" && !callBackTerm.Contains("_desc")))
        {
            translate = GetStartReplaceInjectString(category) + translate + "</color>";

            if (category == "Locations")
            {
                translate = GetReplaceLocationIcon(translate, callBackTerm);
            }

            Localize.MainTranslation = translate;
            return;
        }

        // Categories are fetched lazily on first use and fetched again while the cached list is
        // empty.
        if (_categories == null || _categories.Count == 0)
        {
            _categories = I2.Loc.LocalizationManager.GetCategories();    
        }

        foreach (var ct in _categories)
        {
            var categoryTerm = "{[" + ct;
            // Inserts the opening tag in front of each "{[Category" prefix and leaves the
            // reference itself in place for later resolution.
            translate = translate.Replace(categoryTerm, GetStartReplaceInjectString(ct) + categoryTerm);
        }

        // {[CONSTRUCTION_1 ANY CHARACTERS {[CONSTRUCTION_2 ANY CHARACTERS {[CONSTRUCTION_1
        translate = translate.Replace("{[CONSTRUCTION_1", GetStartReplaceInjectString("Construction") + "{[CONSTRUCTION_1").Replace("{[CONSTRUCTION_2", GetStartReplaceInjectString("Construction") + "{[CONSTRUCTION_2");
        // Every "]}" receives a closing color tag, pairing with the opening tags inserted above.
        translate = translate.Replace("]}", "]}</color>");
        // Each Locations span is then given the icon that matches the reference text inside it.
        translate = GetReplaceLocationIcon(translate);
        
        Localize.MainTranslation = translate;
    }

    private string GetStartReplaceInjectString(string category)
    {
        // Defaults to the light UI color but uses the target text's own color when the target is a
        // TextMeshPro UGUI one; ColorHelper receives it as the base color.
        var lightColor = ColorHelper.LightUIColor;
        var lct = Localize.CurrentLocalizeComponent.mLocalizeTarget as I2.Loc.LocalizeTarget_TextMeshPro_UGUI;
        if (lct != null)
        {
            lightColor = lct.mTarget.color;
        }

        var colorCode = ColorHelper.GetColorByCategory(category, lightColor);
        var startReplaceTag = "<color=#" + colorCode + ">";
        if (category is "Construction" or "Stuff" or "ResourceZones" or "Research" or "Locations")
        {
            startReplaceTag += "<sprite name=\"" + category + "\" tint=1>";
        }

        return startReplaceTag;

    }

    private string GetReplaceLocationIcon(string translate)
    {
        // Matches lazily from a Locations sprite tag to the nearest closing color tag; (.|\n) lets
        // a span cross line breaks.
        var locationRegex = new System.Text.RegularExpressions.Regex("<sprite name=\\\"Locations\\\"(.|\\n)*?<\\/color>");
        var matches = locationRegex.Matches(translate);

        foreach (System.Text.RegularExpressions.Match match in matches)
        {
            // The matched span serves as both text and term, so the icon is chosen from the
            // reference text inside the span.
            var replace = GetReplaceLocationIcon(match.Value, match.Value);
            translate = translate.Replace(match.Value, replace);
        }

        return translate;
    }

    /// <summary>
    /// Only master, islands and mountains location keys are recognized; any other term leaves the
    /// text unchanged.
    /// </summary>
    private string GetReplaceLocationIcon(string translate, string term)
    {
        string iconName;
        if (term.Contains("location.master"))
        {
            iconName = "LocationMaster";
        }
        else if (term.Contains("location.islands"))
        {
            iconName = "LocationIslands";
        }
        else if (term.Contains("location.mountains"))
        {
            iconName = "LocationMountains";
        }
        else
        {
            return translate;
        }

        return translate.Replace("<sprite name=\"Locations\"", "<sprite name=\"" + iconName + "\"");
    }

    public void ReplaceSuffixByLocale()
    {
        // Trimming applies in every language, so leading and trailing spaces of the suffix are
        // always removed.
        var suffix = Localize.CurrentLocalizeComponent.TermSuffix.Trim();

        // Add space before ':' for 'French'
        if (IsNeedAddSpaceToSuffix && suffix.Length == 1 && suffix == ":")
        {
            // Inserting at index 0 turns ":" into " :".
            suffix = suffix.Insert(suffix.Length - 1, " ");
        }

        // Covers longer suffixes: "Total:" becomes "Total :", while "Total :" already has the
        // space and is left as is.
        if (IsNeedAddSpaceToSuffix && suffix.Length > 1 && suffix[^1] == ':' && suffix[^2] != ' ')
        {
            suffix = suffix.Insert(suffix.Length - 1, " ");
        }

        Localize.CurrentLocalizeComponent.TermSuffix = suffix;
    }

}
