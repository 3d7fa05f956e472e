/*
 * Defines one intro page as four strings and gives two fixed sets of three pages each: a general
 * set whose drawables are intro_1 to intro_3, and a children's set using intro_child_1 to
 * intro_child_3. The texts are Danish and written into the code. Each static method builds a new
 * list on every call, so a caller may change the list it gets without affecting later results.
 */
using System.Collections.Generic;

namespace ValtaNex.Droid
{
	/// <summary>
	/// One page of the intro. ImagePath is the name of a drawable, looked up at run time.
	/// </summary>
	public class IntroStep
	{
		public string Headline { get; set; }

		public string SubHeadline { get; set; }

		public string Description { get; set; }

		public string ImagePath { get; set; }

		/// <summary>
		/// The arguments are stored as given and not checked, so a null argument stays null in its
		/// property.
		/// </summary>
		public IntroStep (string headline, string subHeadline, string description, string imagePath)
		{
			Headline = headline;
			SubHeadline = subHeadline;
			Description = description;
			ImagePath = imagePath;
		}

		public static IEnumerable<IntroStep> GetIntroSteps ()
		{
			return new List<IntroStep> {
				new IntroStep (
					"Velkommen",
					"Find vilde råvarer i naturen",
					"Lær spiselige planter, bær og svampe at kende, og se, hvad der er i sæson lige nu.",
					"intro_1"),
				new IntroStep (
					"Sankesteder",
					"Skov, mark, strand og by",
					"Se, hvor råvarerne vokser, og hvad du kan finde i hvert landskab.",
					"intro_2"),
				new IntroStep (
					"Gem dine fund",
					"Bogmærker og sankninger",
					"Gem råvarer og opskrifter, og hold styr på, hvad og hvor du har sanket.",
					"intro_3")
			};
		}

		public static IEnumerable<IntroStep> GetChildIntroSteps ()
		{
			return new List<IntroStep> {
				new IntroStep (
					"Hej sanker!",
					"Naturen er fuld af mad",
					"Her lærer du, hvilke planter og bær du kan spise, og hvornår på året de vokser.",
					"intro_child_1"),
				new IntroStep (
					"Pas på naturen",
					"Sådan er du en god sanker",
					"Pluk kun lidt, lad rødderne blive i jorden, og spis aldrig noget, du ikke kender.",
					"intro_child_2"),
				new IntroStep (
					"Test din viden",
					"Klar til quiz?",
					"Når du er klar, kan du prøve quizzen om naturens spisekammer.",
					"intro_child_3")
			};
		}
	}
}
