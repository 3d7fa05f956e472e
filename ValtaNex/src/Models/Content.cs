/*
 * Stores one content block as an SQLite row and turns it into a view model in two steps:
 * GetContentBlockType maps the Type string to a ContentBlockType, and getViewModel switches on
 * that value to build the matching view-model class from the Contents string. ToContentBlocks
 * re-types a list of rows as IContentBlock for callers that work against the interface.
 */
using System;
using SQLite;
using System.Collections.Generic;

namespace ValtaNex.Models
{
    /// <summary>
    /// Stored content block. Contents holds JSON that the view model parses.
    /// </summary>
    public class Content : IContentBlock
    {
        /// <summary>
        /// AutoIncrement lets SQLite assign this key when the row is inserted, so it need not be
        /// set beforehand.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        /// <summary>
        /// This tag drives the view-model choice; for example, "recipe_method" becomes RecipeMethod
        /// and "Recipe_Method" becomes Unknown.
        /// </summary>
        public string Type { get; set; }

        public string Contents { get; set; }

        /// <summary>
        /// Each call builds a new view model; for example, Type "image" gives
        /// ContentBlockType.Image, which gives new ImageContent(Contents).
        /// </summary>
        public BaseContent getViewModel() {
            // Unknown types, and any type without a case here, throw instead of returning null.
            switch(GetContentBlockType()) {
                case ContentBlockType.Text: 
                    return new TextContent(Contents);
                case ContentBlockType.Section: 
                    return new SectionContent(Contents);
                case ContentBlockType.Bullet: 
                    return new BulletTextContent(Contents);
                case ContentBlockType.Italic: 
                    return new ItalicTextContent(Contents);
                case ContentBlockType.Bold: 
                    return new BoldTextContent(Contents);
                case ContentBlockType.Headline: 
                    return new HeadlineContent(Contents);
                case ContentBlockType.Image: 
                    return new ImageContent(Contents);
                case ContentBlockType.RecipeMethod: 
                    return new RecipeMethodContent(Contents);
                case ContentBlockType.RecipeIngredients: 
                    return new RecipeIngredientsContent(Contents);
                case ContentBlockType.LinkButton:
                    return new LinkButtonContent(Contents);
                default:
                    throw new Exception("View model not found");
            }
        }

        public ContentBlockType GetContentBlockType() {
            // Matching is case-sensitive, and a null Type throws here.
            if (Type.Equals ("text")) {
                return ContentBlockType.Text;
            } else if (Type.Equals ("section")) {
                return ContentBlockType.Section;
            } else if (Type.Equals ("bullettext")) {
                return ContentBlockType.Bullet;
            } else if (Type.Equals ("italictext")) {
                return ContentBlockType.Italic;
            } else if (Type.Equals ("boldtext")) {
                return ContentBlockType.Bold;
            } else if (Type.Equals ("headline")) {
                return ContentBlockType.Headline;
            } else if (Type.Equals ("image")) {
                return ContentBlockType.Image;
            } else if (Type.Equals ("recipe_method")) {
                return ContentBlockType.RecipeMethod;
            } else if (Type.Equals ("recipe_ingredients")) {
                return ContentBlockType.RecipeIngredients;
            } else if (Type.Equals ("link_button")) {
                return ContentBlockType.LinkButton;
            } else {
                // Any tag not matched above lands here, so getViewModel reaches its default case
                // for that row.
                return ContentBlockType.Unknown;
            }
        }

        /// <summary>
        /// Each Content is copied into a new list typed by the interface. A null list throws.
        /// </summary>
        public static List<IContentBlock> ToContentBlocks(List<Content> list) {
            // The list itself is new, but it holds the same Content objects, so a change to an
            // item shows through both lists.
            var toReturn = new List<IContentBlock>();
            foreach(Content cont in list) {
                toReturn.Add(cont);
            }
            return toReturn;
        }
    }
}
