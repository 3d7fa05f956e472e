/*
 * Holds one ingredient row whose ID is not auto-incremented, so it must be assigned before insert.
 * Related rows load on demand through Database.Instance, keyed by that ID. The season helpers read
 * IngredientSeason rows and treat SeasonId as a month number from 1 to 12. With it they answer
 * whether the ingredient is in season now, build a label, and choose a season icon name.
 * BookmarkType and BookmarkId identify the ingredient for bookmarks with the string "Ingredient",
 * which Bookmark.GetBookmarkType maps back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValtaNex.Helpers;
using SQLite;

namespace ValtaNex.Models
{
    public class Ingredient : IGroupItem, IBookmarkable
    {
        [PrimaryKey]
        public int ID { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Availability { get; set; }

        public string ProfileImage { get; set; }

        public string TeaserImage { get; set; }

        public string WarningText { get; set; }


        public async Task<List<IngredientImage>> SlideshowImages()
        {
            return await Database.Instance.GetIngredientImages(ID);
        }

        public List<Leksikon> Leksikons() {
            return null;
        }

        public List<Biotop> Biotopes() {
            return null;
        }

        public List<Guide> Guides() {
            return null;
        }

        public async Task<List<IngredientSeason>> Seasons()
        {
            return await Database.Instance.GetSeasonsForIngredient(ID);
        }

        /// <summary>
        /// Returns true as soon as any linked SeasonId equals the current month, e.g. SeasonId 7
        /// during July; no rows or no match gives false.
        /// </summary>
        public async Task<bool> InSeason()
        {
            var ingredientSeasons = await Database.Instance.GetSeasonsForIngredient(ID);

            if (ingredientSeasons != null && ingredientSeasons.Count != 0)
            {
                foreach (var ingredientSeason in ingredientSeasons)
                {
                    if (DateTime.Today.Month.Equals (ingredientSeason.SeasonId)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a slash-joined upper-case label from each linked season's name, with one
        /// GetSeason lookup per row; no rows gives an empty string.
        /// </summary>
        public async Task<string> SeasonsNames()
        {
            var ingredientSeasons = await Database.Instance.GetSeasonsForIngredient(ID);

            List<string> seasonNames = new List<string>();

            if (ingredientSeasons != null && ingredientSeasons.Count != 0)
            {
                foreach (var ingredientSeason in ingredientSeasons)
                {
					var season = await Database.Instance.GetSeason(ingredientSeason.SeasonId);
                    string seasonName;

                    // Up to three seasons keep their full names; four or more are cut to their
                    // first three letters, so a name such as "June" becomes "JUN", giving labels
                    // like "MAR/APR/MAY/JUN".
                    if (ingredientSeasons.Count <= 3)
                    {
                        seasonName = season.Name;
                    }
                    else
                    {
                        seasonName = season.Name.Substring(0, 3);                        
                    }
                    seasonNames.Add(seasonName.ToUpper());
                }                
            }

            return string.Join("/",seasonNames.ToArray());
        }

       
        /// <summary>
        /// Picks the resource name of a season icon by sorting the linked months into quarters.
        /// </summary>
        public async Task<string> WhichSeason()
        {
            var ingredientSeasons = await Database.Instance.GetSeasonsForIngredient(ID);

            List<IngredientSeason> winterSeasons = new List<IngredientSeason>();
            List<IngredientSeason> springSeasons = new List<IngredientSeason>();
            List<IngredientSeason> summerSeasons = new List<IngredientSeason>();
			List<IngredientSeason> autumnSeasons = new List<IngredientSeason>();

            string whichIcon = "";

            if (ingredientSeasons != null && ingredientSeasons.Count != 0)
            {
                foreach (var ingredientSeason in ingredientSeasons)
                {
                    // Enumerable.Range(start, count) covers count values from start, so 6..8 is
                    // summer, 3..5 is spring, 12 with 1..2 is winter and 9..11 is autumn; ids
                    // outside 1..12 join no list.
                    if (Enumerable.Range(6, 3).Contains(ingredientSeason.SeasonId))
                    {
                        summerSeasons.Add(ingredientSeason);
                    }
                    else if(Enumerable.Range(3, 3).Contains(ingredientSeason.SeasonId)){
                        springSeasons.Add(ingredientSeason);
                    }
                    else if(ingredientSeason.SeasonId == 12 || Enumerable.Range(1, 2).Contains(ingredientSeason.SeasonId)){
                        winterSeasons.Add(ingredientSeason);
                    }
                    else if (Enumerable.Range(9, 3).Contains(ingredientSeason.SeasonId))
                    {
                        autumnSeasons.Add(ingredientSeason);
                    }
                }

                // An icon is chosen only when exactly one quarter has entries, e.g. months 6 and 7
                // give the summer icon. Months 5 and 6 span spring and summer and fall to the last
                // branch. That branch also catches rows whose ids all lie outside 1..12, and it
                // returns the summer icon.
                if (summerSeasons.Count > 0 && springSeasons.Count == 0 && winterSeasons.Count == 0 && autumnSeasons.Count == 0)
                {
                    whichIcon = "summer_season_icon";
                }
                else if (springSeasons.Count > 0 && summerSeasons.Count == 0 && winterSeasons.Count == 0 && autumnSeasons.Count == 0)
                {
                    whichIcon = "spring_season_icon";
                }
                else if (winterSeasons.Count > 0 && springSeasons.Count == 0 && summerSeasons.Count == 0 && autumnSeasons.Count == 0)
                {
                    whichIcon = "winter_season_icon";
                }
                else if (autumnSeasons.Count > 0 && springSeasons.Count == 0 && winterSeasons.Count == 0 && summerSeasons.Count == 0)
                {
                    whichIcon = "autumn_season_icon";
                }
                else
                {
                    //more than one!
                    whichIcon = "summer_season_icon";
                }


            }
            // Returns an empty string when there are no seasons.
            return whichIcon;
        }

        public List<Recipe> Recipes() {
            return null;
        }

        /// <summary>
        /// Fetches the content rows linked to this ingredient under one tab name; the three public
        /// wrappers below pass "nature", "sensorik" and "kitchen".
        /// </summary>
        async Task<List<Content>> Contents(string tab)
        {
            return await Database.Instance.GetContentByIngredientIdAndTab (ID, tab);
        }

        public async Task<List<Content>> NatureContent()
        {
            return await Contents("nature");
        }

        public async Task<List<Content>> SensorikContent()
        {
            return await Contents ("sensorik");
        }

        public async Task<List<Content>> KitchenContent()
        {
            return await Contents ("kitchen");
        }

        /// <summary>
        /// Must stay "Ingredient" to match the string Bookmark.GetBookmarkType compares against.
        /// </summary>
        public string BookmarkType() {
            return "Ingredient";
        }

        public int BookmarkId() {
            return ID;
        }
    }
}
