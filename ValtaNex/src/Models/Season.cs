/*
 * Maps a stored month row to a season icon name through TimeHelper.GetSeason.
 */
using SQLite;

namespace ValtaNex.Models
{
    /// <summary>
    /// Month is passed to TimeHelper.GetSeason as Month + 1.
    /// </summary>
    public class Season
    {
        [PrimaryKey]
        public int ID { get; set; }

        public int Month { get; set; }

        public string Name { get; set; }

        public string WhichSeason(){
			TimeHelper.Seasons season = TimeHelper.GetSeason(Month + 1);

			if (season == TimeHelper.Seasons.WINTER)
            {
                return "winter_season_icon";
            }
			else if (season == TimeHelper.Seasons.SPRING)
			{
				return "spring_season_icon";
			}
			else if (season == TimeHelper.Seasons.SUMMER)
			{
				return "summer_season_icon";
			}
			else {
				return "autumn_season_icon";
			}
        }
   }
}
