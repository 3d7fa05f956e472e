/*
 * Runs the quiz as three panels shown in turn: a question with three answer buttons, a result
 * panel with feedback, and a final panel. A Quiz object holds the position and checks answers, and
 * answering shows the correct or wrong explanation. Continue either shows the next question or the
 * final panel. Finish records completion in Settings and starts the main screen in a fresh task.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Content.PM;
using Android.Views.InputMethods;
using Android.Views;
using ValtaNex.Helpers;

namespace ValtaNex.Droid
{
    [Activity(Label = "@string/app_name", WindowSoftInputMode = SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait)]
	public class QuizActivity : BaseActivity
	{
		private LinearLayout mQuizLayout;

		private TextView mHeadline;
		private TextView mQuestion;
		private Button mButton1;
		private Button mButton2;
		private Button mButton3;
		private LinearLayout mResultLayout;
		private TextView mResultHeadline;
		private TextView mResultText;
		private Button mContinueButton;
		private LinearLayout mFinishedLayout;
		private Button mFinishButton;

		/// <summary>
		/// Created in OnCreate, so quiz progress starts over whenever the activity is recreated.
		/// </summary>
		Quiz AppQuiz;
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			this.SetContentView (Resource.Layout.activity_quiz);

			mQuizLayout = FindViewById<LinearLayout> (Resource.Id.layout_quiz);
			mHeadline = FindViewById<TextView> (Resource.Id.quiz_headline);
			mQuestion = FindViewById<TextView> (Resource.Id.quiz_question);
			mButton1 = FindViewById<Button> (Resource.Id.button1);
			mButton2 = FindViewById<Button> (Resource.Id.button2);
			mButton3 = FindViewById<Button> (Resource.Id.button3);
			mResultLayout = FindViewById<LinearLayout> (Resource.Id.layout_result);
			mResultHeadline = FindViewById<TextView> (Resource.Id.result_headline);
			mResultText = FindViewById<TextView> (Resource.Id.result_text);
			mContinueButton = FindViewById<Button> (Resource.Id.button_continue);
			mFinishedLayout = FindViewById<LinearLayout> (Resource.Id.layout_finished);
			mFinishButton = FindViewById<Button> (Resource.Id.button_finish);


			AppQuiz = new Quiz ();
			ShowQuestion ();


			mButton1.Click += (object sender, System.EventArgs e) => {
				Answer (Quiz.Choices.A);
			};
			mButton2.Click += (object sender, System.EventArgs e) => {
				Answer (Quiz.Choices.B);

			};

			mButton3.Click += (object sender, System.EventArgs e) => {
				Answer (Quiz.Choices.C);

			};

			mContinueButton.Click += (object sender, System.EventArgs e) => {

				// GoToNextQuestion's result picks the panel: NO shows the current question again,
				// and anything else shows the final panel.
				if (AppQuiz.GoToNextQuestion () == Quiz.FinishedQuiz.NO) {
					ShowQuestion ();
				} else {
					FinishQuiz ();
				}
			}; 

			mFinishButton.Click += (object sender, System.EventArgs e) => {

				// Completion is saved before the main screen starts, so it is recorded even though
				// this task is cleared.
				Settings.CompletedQuiz = true;
				var intent = new Intent (this, typeof(MainActivity));
				intent.SetFlags (ActivityFlags.ClearTask | ActivityFlags.NewTask);
				StartActivity (intent);
			};
		}

		public void ShowQuestion ()
		{
			Quiz.QuizQuestion question = AppQuiz.GetCurrentQuestion ();
			// One is added to CurrentQuestionNumber for display, so with 5 questions a value of 0
			// shows as "<headline> 1/5".
			mHeadline.Text = Resources.GetString (Resource.String.QuestionHeadline) +
			" " + (AppQuiz.CurrentQuestionNumber + 1) + "/" + AppQuiz.NumberOfQuestions;
			mQuestion.Text = question.Question;
			// Buttons 1, 2 and 3 show choices A, B and C, matching the choices their click
			// handlers send.
			mButton1.Text = question.Answers[Quiz.Choices.A].Answer;
			mButton2.Text = question.Answers[Quiz.Choices.B].Answer;
			mButton3.Text = question.Answers[Quiz.Choices.C].Answer;
			// Hiding the result panel here undoes ShowResultLayout when Continue returns to a
			// question.
			mResultLayout.Visibility = ViewStates.Gone;
			mQuizLayout.Visibility = ViewStates.Visible;
		}


		public void Answer (Quiz.Choices choice)
		{
			// ShowCorrect and ShowFailed read the current question again after Answer, which
			// relies on Answer not moving to the next question.
			if (AppQuiz.Answer(choice)) {
				ShowCorrect ();
				return;
			}
			ShowFailed ();
		}

		public void ShowFailed ()
		{
			mResultHeadline.Text = Resources.GetString (Resource.String.WrongAnswer);
			Quiz.QuizQuestion question = AppQuiz.GetCurrentQuestion ();
			mResultText.Text = question.WrongText;
			ShowResultLayout ();
		}

		public void ShowCorrect ()
		{
			mResultHeadline.Text = Resources.GetString(Resource.String.CorrectAnswer);
			Quiz.QuizQuestion question = AppQuiz.GetCurrentQuestion ();
			mResultText.Text = question.CorrectText;
			ShowResultLayout ();

		}

		public void FinishQuiz ()
		{
			// Once shown, the finished panel is never hidden again in this activity.
			mQuizLayout.Visibility = ViewStates.Gone;
			mResultLayout.Visibility = ViewStates.Gone;
			mFinishedLayout.Visibility = ViewStates.Visible;
		}

		public void ShowResultLayout ()
		{
			// The finished panel is untouched here; only FinishQuiz makes it visible.
			mQuizLayout.Visibility = ViewStates.Gone;
			mResultLayout.Visibility = ViewStates.Visible;
		}
	}
}
