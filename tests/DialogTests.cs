/*
 * A test-only csMobileHelper keeps the dialog handed to OnDlgReturn, so each case can read the
 * dialog's result and ID after a button click or after its timer runs out.
 */
using UnityEngine;
using Xunit;

// A dialog's buttons answer with their index after the message; a wake timer counts down and
// answers -1.
public class DialogTests : GameTest
{
	public DialogTests(GameFixture fx) : base(fx) { }

	class Handler : csMobileHelper
	{
		public csDialog answered;
		public override bool OnDlgReturn(csDialog dialog) { answered = dialog; return true; }
	}

	[Fact]
	public void ButtonsAnswerTheirIndexAndTheTimerAnswersMinusOne()
	{
		Handler h = new GameObject("handler").AddComponent<Handler>();
		csDialog.Create(7, new[] { "{0:D} s left", "Yes", "No" }, h, new Vector3(0, 0, 5), null, null, false, 5);
		Run("wait 1.5");
		Assert.Contains("dialog: 4 s left", Show());
		Run("click DlgButton1");
		Assert.Equal(1, h.answered.nResult);
		Assert.Equal(7, h.answered.nDlgID);
		Assert.DoesNotContain("dialog:", Show());

		h.answered = null;
		// Two seconds into the three-second timer nothing has answered; by three and a half
		// seconds the timer has answered -1.
		csDialog.Create(8, new[] { "{0:D}", "Yes" }, h, new Vector3(0, 0, 5), null, null, false, 3);
		Run("wait 2");
		Assert.Null(h.answered);
		Run("wait 1.5");
		Assert.Equal(-1, h.answered.nResult);
	}
}
