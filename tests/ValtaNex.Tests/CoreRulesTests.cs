/*
 * Checks helper rules that need neither the database nor the device: which season a month falls
 * in, Danish month names, time and date formatting, query-string building, and which view model a
 * content block's type string maps to. Each test calls the static helpers directly. It compares
 * their results either with literal values or with values built through the same .NET date APIs,
 * so the checks hold in any time zone and in any month.
 */
using System;
using System.Linq;
using ValtaNex.Helpers;
using ValtaNex.Models;
using Xunit;

namespace ValtaNex.Tests
{
    public class CoreRulesTests
    {
        /// <summary>
        /// Each season is tested at its first and last month, so moving any boundary by one month
        /// fails a row. December and February both map to winter, so winter wraps across the year
        /// end.
        /// </summary>
        [Theory]
        [InlineData(12, TimeHelper.Seasons.WINTER)]
        [InlineData(2, TimeHelper.Seasons.WINTER)]
        [InlineData(3, TimeHelper.Seasons.SPRING)]
        [InlineData(5, TimeHelper.Seasons.SPRING)]
        [InlineData(6, TimeHelper.Seasons.SUMMER)]
        [InlineData(8, TimeHelper.Seasons.SUMMER)]
        [InlineData(9, TimeHelper.Seasons.AUTUMN)]
        [InlineData(11, TimeHelper.Seasons.AUTUMN)]
        public void SeasonBoundariesFollowTheMonths(int month, TimeHelper.Seasons season)
        {
            Assert.Equal(season, TimeHelper.GetSeason(month));
        }

        [Fact]
        public void MonthNamesAreDanishAndTimesAreFormatted()
        {
            Assert.Equal("Januar", TimeHelper.ConvertIntToMonthName(1));
            Assert.Equal("Maj", TimeHelper.ConvertIntToMonthName(5));
            Assert.Equal("December", TimeHelper.ConvertIntToMonthName(12));
            // The current month goes through the same converter rather than a literal, so this
            // check passes in any month.
            Assert.Equal(TimeHelper.ConvertIntToMonthName(DateTime.Now.Month), TimeHelper.GetCurrentMonthName());
            // 75 seconds is 1 minute 15 seconds, and both parts are zero-padded to two digits:
            // "01:15".
            Assert.Equal("01:15", TimeHelper.SecondsToMMSS(75));
            var date = TimeHelper.UnixTimestampToDateTime(1765630000);
            // The expected value uses DateTimeOffset's local conversion, so the helper must also
            // return local time and not UTC.
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1765630000).LocalDateTime, date);
            // TimestampToDate must give the same local date as day.month.year with dots.
            Assert.Equal(date.ToString("dd.MM.yyyy"), TimeHelper.TimestampToDate(1765630000));
            // Only the lowercase month name is checked, so the rest of the long date format may
            // vary.
            Assert.Contains("december", TimeHelper.DateTimeToFormattedLongDate(new DateTime(2026, 12, 13, 15, 0, 0)));
        }

        [Fact]
        public void QueryIsEncodedAndNullValuesAreLeftOut()
        {
            var url = ParameterHelper.MakeUrlWithParameters("http://h/api/User/Login", new[] {
                new ParameterModel("email", "a b&c@x.dk"),
                new ParameterModel("user_id", 7),
                new ParameterModel("user_token", (string)null)
            });
            // The space becomes %20 and not +, and & and @ are percent-encoded. The int is written
            // as 7. The pair with a null value is dropped entirely, leaving no trailing & or empty
            // key.
            Assert.Equal("http://h/api/User/Login?email=a%20b%26c%40x.dk&user_id=7", url);
        }

        [Fact]
        public void BlockTypesMapToTheirViewModels()
        {
            // Builds a block the way stored content carries one: Type is read from the JSON's
            // "type" field, and Contents holds the whole JSON text for the view model to parse.
            Content Block(string json) => new Content { Type = (string)Newtonsoft.Json.Linq.JObject.Parse(json)["type"], Contents = json };

            Assert.Equal("Hej", ((TextContent)Block("{\"type\":\"text\",\"text\":\"Hej\"}").getViewModel()).GetText());
            var section = (SectionContent)Block("{\"type\":\"section\",\"icon\":\"http://i\",\"headline\":\"H\",\"text\":\"T\"}").getViewModel();
            Assert.Equal(("http://i", "H", "T"), (section.GetIcon(), section.GetHeadline(), section.GetText()));
            Assert.Equal("http://p", ((ImageContent)Block("{\"type\":\"image\",\"image_url\":\"http://p\"}").getViewModel()).GetImageURL());
            var method = (RecipeMethodContent)Block("{\"type\":\"recipe_method\",\"headline\":\"Sådan\",\"actions\":[\"Skyl\",\"Hak\"]}").getViewModel();
            Assert.Equal(new[] { "Skyl", "Hak" }, method.GetActions());
            var ingredients = (RecipeIngredientsContent)Block("{\"type\":\"recipe_ingredients\",\"headline\":\"I\",\"ingredients\":[{\"amount\":\"200 g\",\"name\":\"ramsløg\"}]}").getViewModel();
            Assert.Equal(Tuple.Create("200 g", "ramsløg"), ingredients.GetIngredients().Single());
            var link = (LinkButtonContent)Block("{\"type\":\"link_button\",\"title\":\"Læs\",\"url\":\"http://l\"}").getViewModel();
            Assert.Equal(("Læs", "http://l"), (link.GetTitle(), link.GetUrl()));
            // For the formatting block types only the view model class is checked, so their JSON
            // needs nothing beyond the type.
            Assert.IsType<BulletTextContent>(Block("{\"type\":\"bullettext\"}").getViewModel());
            Assert.IsType<ItalicTextContent>(Block("{\"type\":\"italictext\"}").getViewModel());
            Assert.IsType<BoldTextContent>(Block("{\"type\":\"boldtext\"}").getViewModel());
            Assert.IsType<HeadlineContent>(Block("{\"type\":\"headline\"}").getViewModel());

            // A type with no mapping is classified as Unknown, and asking for its view model
            // throws a plain Exception rather than returning null.
            var unknown = Block("{\"type\":\"video\"}");
            Assert.Equal(ContentBlockType.Unknown, unknown.GetContentBlockType());
            Assert.Throws<Exception>(() => unknown.getViewModel());
        }
    }
}
