/*
 * Holds the fixed colours for graph nodes, the grid background, UI panels and highlighted text
 * categories, and turns a text category into a hex colour string. GetColorByCategory picks the
 * in-text colour for six known categories. Any other value falls back to the caller's colour,
 * including null or a different letter case, because the switch compares exact strings.
 */
using UnityEngine;

public static class ColorHelper
{
    /// <summary>
    /// Each colour is built once from RGB components in 0..1, and the three-argument constructor
    /// leaves alpha at 1. Color is a struct, so callers get copies.
    /// </summary>
    public static readonly Color PositiveNodeColor = new Color(0.003921569f, 0.27058825f, 0.4627451f);

    public static readonly Color NegativeNodeColor = new Color(0.65882355f, 0.25490198f, 0.07450981f);

    public static readonly Color GridBackgroundColor = new Color(0.9529412f, 0.90588236f, 0.8235294f);

    public static readonly Color ObjectiveColor = new Color(0.79607844f, 0.7529412f, 0.6901961f);

    public static readonly Color DarkMainUIColor = new Color(0.19607843f, 0.34509805f, 0.47058824f);

    public static readonly Color DarkSecondUIColor = new Color(0.28627452f, 0.41568628f, 0.5254902f);

    public static readonly Color LightUIColor = new Color(0.9490196f, 0.92156863f, 0.8980392f);

    public static readonly Color PositiveUIColor = new Color(0.70980394f, 1f, 0.57254905f);

    public static readonly Color NegativeUIColor = new Color(0.92941177f, 0.37254903f, 0.24313726f);

    public static readonly Color DisabledHudUIColor = new Color(0.627451f, 0.627451f, 0.627451f);

    public static readonly Color ConstructionsInTextUIColor = new Color(0.827451f, 0.5882353f, 0.9843137f);

    public static readonly Color StuffInTextUIColor = new Color(1f, 0.6039216f, 0.5058824f);

    public static readonly Color LocationsInTextUIColor = new Color(0.40784314f, 0.67058825f, 0.9529412f);

    public static readonly Color ResourceZonesInTextUIColor = new Color(0.68235296f, 0.91764706f, 0.7254902f);

    public static readonly Color ResearchInTextUIColor = new Color(0.9764706f, 0.84313726f, 0.3372549f);

    public static readonly Color TermsInTextUIColor = new Color(0.6509804f, 0.6313726f, 0.6156863f);

    /// <summary>
    /// Returns six hex digits, RRGGBB, from ColorUtility.ToHtmlStringRGB, with no leading # and no
    /// alpha. A # must therefore be added wherever a markup colour tag needs one.
    /// </summary>
    public static string GetColorByCategory(string category, Color defaultColor)
    {
        string color;
        switch (category)
        {
            case "Construction":
                color = ColorUtility.ToHtmlStringRGB(ConstructionsInTextUIColor);
                break;
            case "Stuff":
                color = ColorUtility.ToHtmlStringRGB(StuffInTextUIColor);
                break;
            case "ResourceZones":
                color = ColorUtility.ToHtmlStringRGB(ResourceZonesInTextUIColor);
                break;
            case "Research":
                color = ColorUtility.ToHtmlStringRGB(ResearchInTextUIColor);
                break;
            case "Locations":
                color = ColorUtility.ToHtmlStringRGB(LocationsInTextUIColor);
                break;
            case "Terms":
                color = ColorUtility.ToHtmlStringRGB(TermsInTextUIColor);
                break;
            default:
                color = ColorUtility.ToHtmlStringRGB(defaultColor);
                break;
        }

        return color;
    }
}
