/*
 * Builds titled groups of ingredients, recipes and lexicon entries from the local database. The
 * alphabetic groupings key each item on the uppercased first letter of its title, and the category
 * grouping keys on Category. The season groupings link items to Season rows through the
 * IngredientSeason or RecipeSeason tables and order the months starting from the current month,
 * wrapping round the year. Groups are created only when their first item arrives, so no empty
 * group is returned. Each method sorts the items inside its groups with sortItems before
 * returning; the place overload returns its tuples unsorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValtaNex.Models;

namespace ValtaNex.Helpers
{
    public class GroupingHelper
    {
        /// <summary>
        /// Loads all ingredients and buckets them by first letter; groups come back in title order,
        /// each with its items sorted.
        /// </summary>
        public static async Task<List<ItemGroup<Ingredient>>> GroupIngredientsAlphabetic()
        {
            List<Ingredient> ingredients = await ValtaNex.Database.Instance.GetIngredients();

            Dictionary<string, ItemGroup<Ingredient>> itemGroups = new Dictionary<string, ItemGroup<Ingredient>>();

            foreach (Ingredient ingredient in ingredients)
            {
                // Requires a non-empty Title, since Substring(0, 1) throws on an empty string;
                // "Apple" and "avocado" both land in group "A" because ToUpper uses the current
                // culture.
                string title = ingredient.Title.Substring(0, 1).ToUpper();

                ItemGroup<Ingredient> itemGroup;

                if (!itemGroups.ContainsKey(title))
                {
                    itemGroup = new ItemGroup<Ingredient>();
                    itemGroup.Title = title;

                    itemGroups.Add(title, itemGroup);
                }
                else
                {
                    itemGroup = itemGroups[title];
                }

                itemGroup.Items.Add(ingredient);
            }

            List<ItemGroup<Ingredient>> sortedItemGroups = new List<ItemGroup<Ingredient>>(itemGroups.Values);
            // Groups are ordered by culture-sensitive string.Compare on their one-letter titles,
            // and then each group sorts its own items.
            sortedItemGroups.Sort((x, y) => string.Compare(x.Title, y.Title));
            sortedItemGroups.ForEach(i => i.sortItems());

            return sortedItemGroups;
        }

        /// <summary>
        /// Groups all ingredients by the months they are linked to, starting with the current
        /// month.
        /// </summary>
        public static async Task<List<ItemGroup<Ingredient>>> GroupIngredientsBySeason()
        {
            // Get all Ingredients and IngredientsSeason taken from database to speed up grouping
            List<IngredientSeason> allIngredientSeasons = await ValtaNex.Database.Instance.GetIngredientSeasons();
            List<Ingredient> ingredients = await ValtaNex.Database.Instance.GetIngredients();

            // List of Seasons extracted from database - sorted by default
            List<Season> allSeasons = await ValtaNex.Database.Instance.GetSeasons();

            Dictionary<int, ItemGroup<Ingredient>> itemGroups = new Dictionary<int, ItemGroup<Ingredient>>();

            // Iterate through all seasons to create the needed groups
            foreach (Season season in allSeasons)
            {
                // Iterate through all the ingredients
                foreach (Ingredient ingredient in ingredients)
                {
                    // Test if this ingredient has connection to current season
                    if (allIngredientSeasons.Any(x => x.SeasonId == season.ID && x.IngredientId == ingredient.ID))
                    {
                        // An ingredient linked to several seasons is added to every matching
                        // group; the Any test scans the whole link list for each season and
                        // ingredient pair.
                        ItemGroup<Ingredient> itemGroup;

                        // Groups are keyed by Month (0 to 11), not by ID (1 to 12), so the keys
                        // line up with the loop indices below; a month with no linked ingredient
                        // gets no group.
                        if (!itemGroups.ContainsKey(season.Month))
                        {
                            itemGroup = new ItemGroup<Ingredient>();
                            itemGroup.Title = season.Name;

                            itemGroups.Add(season.Month, itemGroup);
                        }
                        else
                        {
                            itemGroup = itemGroups[season.Month];
                        }

                        itemGroup.Items.Add(ingredient);
                    }
                }
            }

            // DateTime.Now.Month is 1 to 12, so subtracting one gives the key of the current
            // month; in March firstMonth is 2, the first loop adds keys 2 to 11 (March to
            // December) and the second adds keys 0 and 1 (January, February).
            List<ItemGroup<Ingredient>> sortedItemGroups = new List<ItemGroup<Ingredient>>();

            // "Sort" the site and start by adding this month to the Collection
            int firstMonth = DateTime.Now.Month - 1;

            // All months 
            for (int i = firstMonth; i < 12; i++)
            {
                if (itemGroups.ContainsKey(i))
                {
                    ItemGroup<Ingredient> itemGroup = itemGroups[i];
                    itemGroup.sortItems();
                    sortedItemGroups.Add(itemGroup);
                }
            }

            // Wraps round to the months before the current one; in January firstMonth is 0 and
            // this loop adds nothing.
            for (int i = 0; i < firstMonth; i++)
            {
                if (itemGroups.ContainsKey(i))
                {
                    ItemGroup<Ingredient> itemGroup = itemGroups[i];
                    itemGroup.sortItems();
                    sortedItemGroups.Add(itemGroup);
                }
            }

            return sortedItemGroups;
        }

        /// <summary>
        /// Same first-letter bucketing as the ingredient version, applied to all recipes; every
        /// Title must be non-empty.
        /// </summary>
        public static async Task<List<ItemGroup<Recipe>>> GroupRecipesAlphabetic()
        {
            List<Recipe> recipes = await ValtaNex.Database.Instance.GetRecipes();

            Dictionary<string, ItemGroup<Recipe>> itemGroups = new Dictionary<string, ItemGroup<Recipe>>();

            foreach (Recipe recipe in recipes)
            {
                string title = recipe.Title.Substring(0, 1).ToUpper();

                ItemGroup<Recipe> itemGroup;

                if (!itemGroups.ContainsKey(title))
                {
                    itemGroup = new ItemGroup<Recipe>();
                    itemGroup.Title = title;

                    itemGroups.Add(title, itemGroup);
                }
                else
                {
                    itemGroup = itemGroups[title];
                }

                itemGroup.Items.Add(recipe);
            }

            List<ItemGroup<Recipe>> sortedItemGroups = new List<ItemGroup<Recipe>>(itemGroups.Values);
            sortedItemGroups.Sort((x, y) => string.Compare(x.Title, y.Title));
            sortedItemGroups.ForEach(i => i.sortItems());

            return sortedItemGroups;
        }

        /// <summary>
        /// Mirrors the ingredient season grouping, using RecipeSeason links and the same
        /// current-month-first ordering.
        /// </summary>
        public static async Task<List<ItemGroup<Recipe>>> GroupRecipesBySeason()
        {
            // Get all Recipes and RecipesSeason taken from database to speedup grouping
            List<RecipeSeason> allRecipeSeasons = await ValtaNex.Database.Instance.GetRecipeSeasons();
            List<Recipe> recipes = await ValtaNex.Database.Instance.GetRecipes();

            // List of Seasons extracted from database - sorted by default
            List<Season> allSeasons = await ValtaNex.Database.Instance.GetSeasons();

            Dictionary<int, ItemGroup<Recipe>> itemGroups = new Dictionary<int, ItemGroup<Recipe>>();

            // Iterate through all seasons to create the needed groups
            foreach (Season season in allSeasons)
            {
                // Iterate through all the recipes
                foreach (Recipe recipe in recipes)
                {
                    // Test if this recipe has connection to current season
                    if (allRecipeSeasons.Any(x => x.SeasonId == season.ID && x.RecipeId == recipe.ID))
                    {
                        // A recipe is added once for each season it is linked to; groups are keyed
                        // by Month, so the wrap-around loops below can find them.
                        ItemGroup<Recipe> itemGroup;

                        if (!itemGroups.ContainsKey(season.Month))
                        {
                            itemGroup = new ItemGroup<Recipe>();
                            itemGroup.Title = season.Name;

                            itemGroups.Add(season.Month, itemGroup);
                        }
                        else
                        {
                            itemGroup = itemGroups[season.Month];
                        }

                        itemGroup.Items.Add(recipe);
                    }
                }
            }

            // Same ordering as for ingredients: from the current month to December, then from
            // January up to the month before the current one.
            List<ItemGroup<Recipe>> sortedItemGroups = new List<ItemGroup<Recipe>>();

            // "Sort" the site and start by adding this month to the Collection
            int firstMonth = DateTime.Now.Month - 1;

            // All months 
            for (int i = firstMonth; i < 12; i++)
            {
                if (itemGroups.ContainsKey(i))
                {
                    ItemGroup<Recipe> itemGroup = itemGroups[i];
                    itemGroup.sortItems();
                    sortedItemGroups.Add(itemGroup);
                }
            }

            for (int i = 0; i < firstMonth; i++)
            {
                if (itemGroups.ContainsKey(i))
                {
                    ItemGroup<Recipe> itemGroup = itemGroups[i];
                    itemGroup.sortItems();
                    sortedItemGroups.Add(itemGroup);
                }
            }

            return sortedItemGroups;
        }

        /// <summary>
        /// Returns an empty list for a null or empty result; otherwise groups entries by Category
        /// in culture-sensitive title order.
        /// </summary>
        public static async Task<List<ItemGroup<Leksikon>>> GroupLeksikonsByCategory()
        {
            List<Leksikon> leksikons = await ValtaNex.Database.Instance.GetLeksikons();

            if (leksikons != null && leksikons.Count > 0)
            {
                Dictionary<string, ItemGroup<Leksikon>> itemGroups = new Dictionary<string, ItemGroup<Leksikon>>();

                foreach (Leksikon leksikon in leksikons)
                {
                    // A null category is replaced on the loaded entry itself with a fixed
                    // placeholder label, so all uncategorised entries share one group; an
                    // empty-string category is not replaced and forms its own group.
                    if (leksikon.Category == null)
                    {
                        leksikon.Category = "Ukendt kategori";
                    }

                    ItemGroup<Leksikon> itemGroup;

                    if (!itemGroups.ContainsKey(leksikon.Category))
                    {
                        itemGroup = new ItemGroup<Leksikon>();
                        itemGroup.Title = leksikon.Category;

                        itemGroups.Add(leksikon.Category, itemGroup);
                    }
                    else
                    {
                        itemGroup = itemGroups[leksikon.Category];
                    }

                    itemGroup.Items.Add(leksikon);
                }

                List<ItemGroup<Leksikon>> sortedItemGroups = new List<ItemGroup<Leksikon>>(itemGroups.Values);
                sortedItemGroups.Sort((x, y) => string.Compare(x.Title, y.Title));
                sortedItemGroups.ForEach(i => i.sortItems());

                return sortedItemGroups;
            }

            return new List<ItemGroup<Leksikon>>();
        }

        /// <summary>
        /// First-letter grouping of all lexicon entries, as for ingredients and recipes; each Title
        /// must be non-empty.
        /// </summary>
        public static async Task<List<ItemGroup<Leksikon>>> GroupLeksikonsAlphabetic()
        {
            List<Leksikon> leksikons = await ValtaNex.Database.Instance.GetLeksikons();

            Dictionary<string, ItemGroup<Leksikon>> itemGroups = new Dictionary<string, ItemGroup<Leksikon>>();

            foreach (Leksikon leksikon in leksikons)
            {
                string title = leksikon.Title.Substring(0, 1).ToUpper();

                ItemGroup<Leksikon> itemGroup;

                if (!itemGroups.ContainsKey(title))
                {
                    itemGroup = new ItemGroup<Leksikon>();
                    itemGroup.Title = title;

                    itemGroups.Add(title, itemGroup);
                }
                else
                {
                    itemGroup = itemGroups[title];
                }

                itemGroup.Items.Add(leksikon);
            }

            List<ItemGroup<Leksikon>> sortedItemGroups = new List<ItemGroup<Leksikon>>(itemGroups.Values);
            sortedItemGroups.Sort((x, y) => string.Compare(x.Title, y.Title));
            sortedItemGroups.ForEach(i => i.sortItems());

            return sortedItemGroups;
        }

        /// <summary>
        /// Restricts the grouping to one place's ingredients and returns season and ingredient
        /// pairs in the order that GetSeasonsFromCurrentSeason gives; seasons with no matching
        /// ingredient are left out, and ingredients keep their database order.
        /// </summary>
        public static async Task<List<Tuple<Season, List<Ingredient>>>> GroupIngredientsBySeason(RenvezaPlace sankplace)
        {
            // Get this place's Ingredients and all IngredientsSeason taken from database to speedup grouping
            List<IngredientSeason> allIngredientSeasons = await ValtaNex.Database.Instance.GetIngredientSeasons();
            List<Ingredient> ingredients = await ValtaNex.Database.Instance.GetIngredientsBySankPlace(sankplace);

            // List of Seasons extracted from database - sorted by default
            List<Season> seasons = await ValtaNex.Database.Instance.GetSeasonsFromCurrentSeason();

            List<Tuple<Season, List<Ingredient>>> sortedItemGroups = new List<Tuple<Season, List<Ingredient>>>();

            // Iterate through all seasons to create the needed groups
            foreach (Season season in seasons)
            {
                // A fresh list for each season, so an ingredient linked to several seasons appears
                // in each of their lists.
                List<Ingredient> seasonIngredients = new List<Ingredient>();
                // Iterate through all the ingredients
                foreach (Ingredient ingredient in ingredients)
                {
                    // Test if this ingredient has connection to current season
                    if (allIngredientSeasons.Any(x => x.SeasonId == season.ID && x.IngredientId == ingredient.ID))
                    {
                        seasonIngredients.Add(ingredient);                       
                    }
                }

                if(seasonIngredients.Count > 0)
                {
                    sortedItemGroups.Add(Tuple.Create(season, seasonIngredients));
                }
            }

            return sortedItemGroups;
        }
    }
}
