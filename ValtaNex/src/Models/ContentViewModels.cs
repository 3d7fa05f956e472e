using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ValtaNex.Models
{
    /// <summary>
    /// View models for the content block types; each reads its block's JSON through BaseContent.
    /// text, bullettext, italictext, boldtext and headline blocks carry their text under "text".
    /// </summary>
    public class TextContent : BaseContent
    {
        public TextContent(string json) : base(json) { }

        public string GetText() { return Get("text"); }
    }

    public class BulletTextContent : BaseContent
    {
        public BulletTextContent(string json) : base(json) { }

        public string GetText() { return Get("text"); }
    }

    public class ItalicTextContent : BaseContent
    {
        public ItalicTextContent(string json) : base(json) { }

        public string GetText() { return Get("text"); }
    }

    public class BoldTextContent : BaseContent
    {
        public BoldTextContent(string json) : base(json) { }

        public string GetText() { return Get("text"); }
    }

    public class HeadlineContent : BaseContent
    {
        public HeadlineContent(string json) : base(json) { }

        public string GetText() { return Get("text"); }
    }

    /// <summary>
    /// "icon" (a URL), "headline" and "text"; any of them may be missing.
    /// </summary>
    public class SectionContent : BaseContent
    {
        public SectionContent(string json) : base(json) { }

        public string GetIcon() { return Get("icon"); }

        public string GetHeadline() { return Get("headline"); }

        public string GetText() { return Get("text"); }
    }

    public class ImageContent : BaseContent
    {
        public ImageContent(string json) : base(json) { }

        public string GetImageURL() { return Get("image_url"); }
    }

    /// <summary>
    /// "headline" and "actions", an array of step texts.
    /// </summary>
    public class RecipeMethodContent : BaseContent
    {
        public RecipeMethodContent(string json) : base(json) { }

        public string GetHeadline() { return Get("headline"); }

        public List<string> GetActions()
        {
            var actions = GetArray("actions");
            if (actions == null)
            {
                return new List<string>();
            }
            return actions.Select(a => (string)a).ToList();
        }
    }

    /// <summary>
    /// "headline" and "ingredients", an array of {"amount", "name"} objects.
    /// </summary>
    public class RecipeIngredientsContent : BaseContent
    {
        public RecipeIngredientsContent(string json) : base(json) { }

        public string GetHeadline() { return Get("headline"); }

        /// <summary>
        /// Item1 is the amount, Item2 the name.
        /// </summary>
        public List<Tuple<string, string>> GetIngredients()
        {
            var ingredients = GetArray("ingredients");
            if (ingredients == null)
            {
                return new List<Tuple<string, string>>();
            }
            return ingredients.Select(i => Tuple.Create((string)i["amount"], (string)i["name"])).ToList();
        }
    }

    public class LinkButtonContent : BaseContent
    {
        public LinkButtonContent(string json) : base(json) { }

        public string GetTitle() { return Get("title"); }

        public string GetUrl() { return Get("url"); }
    }
}
