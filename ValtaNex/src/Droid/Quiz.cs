using System.Collections.Generic;

namespace ValtaNex.Droid
{
	/// <summary>
	/// The children's quiz: a fixed list of foraging questions, each with three answers, asked in
	/// order.
	/// </summary>
	public class Quiz
	{
		public enum Choices
		{
			A,
			B,
			C
		}

		public enum FinishedQuiz
		{
			NO,
			YES
		}

		public class QuizAnswer
		{
			public string Answer { get; set; }

			public QuizAnswer (string answer)
			{
				Answer = answer;
			}
		}

		public class QuizQuestion
		{
			public string Question { get; set; }

			public Dictionary<Choices, QuizAnswer> Answers { get; set; }

			public Choices CorrectChoice { get; set; }

			/// <summary>
			/// Shown after a right answer.
			/// </summary>
			public string CorrectText { get; set; }

			/// <summary>
			/// Shown after a wrong answer; it tells the right one.
			/// </summary>
			public string WrongText { get; set; }

			public QuizQuestion (string question, string a, string b, string c, Choices correctChoice, string correctText, string wrongText)
			{
				Question = question;
				Answers = new Dictionary<Choices, QuizAnswer> {
					{ Choices.A, new QuizAnswer (a) },
					{ Choices.B, new QuizAnswer (b) },
					{ Choices.C, new QuizAnswer (c) }
				};
				CorrectChoice = correctChoice;
				CorrectText = correctText;
				WrongText = wrongText;
			}
		}

		readonly List<QuizQuestion> mQuestions = new List<QuizQuestion> {
			new QuizQuestion (
				"Hvornår på året kan du plukke ramsløg i skoven?",
				"Om foråret",
				"Midt om vinteren",
				"Sidst på efteråret",
				Choices.A,
				"Ramsløg vokser i skovbunden om foråret, før træerne får blade. Bladene dufter af hvidløg.",
				"Ramsløg plukkes om foråret, fra marts til maj, før træerne får blade."),
			new QuizQuestion (
				"Hvad gør du, hvis du ikke er helt sikker på, hvad en plante eller svamp er?",
				"Smager på en lille bid",
				"Lader den være og spørger en voksen",
				"Tager den med hjem og spiser den",
				Choices.B,
				"Spis aldrig noget, du ikke er helt sikker på. Nogle planter og svampe er meget giftige.",
				"Du skal lade den være. Spis aldrig noget, du ikke er helt sikker på, for nogle planter og svampe er meget giftige."),
			new QuizQuestion (
				"Hvilke bær kan du finde i den danske skov om sommeren?",
				"Bananer",
				"Kokosnødder",
				"Blåbær",
				Choices.C,
				"Vilde blåbær vokser i skovbunden og er modne i juli og august.",
				"Det er blåbær. De vokser vildt i skovbunden og er modne i juli og august."),
			new QuizQuestion (
				"Må du plukke bær og svampe i de offentlige skove?",
				"Ja, lidt til dig selv",
				"Nej, aldrig",
				"Ja, så meget du vil, også til at sælge",
				Choices.A,
				"I de offentlige skove må du plukke bær, svampe og nødder til dig selv, men ikke til at sælge.",
				"I de offentlige skove må du gerne plukke bær, svampe og nødder, men kun lidt til dig selv."),
			new QuizQuestion (
				"Hvilken del af brændenælden kan du lave suppe af?",
				"Roden",
				"De unge, friske blade",
				"Stænglen fra sidste år",
				Choices.B,
				"De unge topskud smager bedst om foråret. Tag handsker på, når du plukker. Når bladene er kogt, brænder de ikke mere.",
				"Det er de unge, friske blade i toppen. Tag handsker på, når du plukker dem.")
		};

		/// <summary>
		/// Zero-based index of the question being asked.
		/// </summary>
		public int CurrentQuestionNumber { get; private set; }

		public int NumberOfQuestions {
			get { return mQuestions.Count; }
		}

		public QuizQuestion GetCurrentQuestion ()
		{
			return mQuestions [CurrentQuestionNumber];
		}

		/// <summary>
		/// True when the choice is the right answer to the current question.
		/// </summary>
		public bool Answer (Choices choice)
		{
			return GetCurrentQuestion ().CorrectChoice == choice;
		}

		/// <summary>
		/// Moves to the next question and returns NO, or returns YES when the last one was asked.
		/// </summary>
		public FinishedQuiz GoToNextQuestion ()
		{
			if (CurrentQuestionNumber + 1 < NumberOfQuestions) {
				CurrentQuestionNumber++;
				return FinishedQuiz.NO;
			}
			return FinishedQuiz.YES;
		}
	}
}
