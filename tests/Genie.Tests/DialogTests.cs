/*
 * Drives the app's dialogs through an AppScene, whose Do method runs text commands such as frames,
 * screen and call, and checks the returned screen dump. The first test answers a text prompt, a
 * two-button alert, a one-button alert and a timed alert. The second stacks two busy requests,
 * waits for the cancel button, presses it, and checks that a later show-and-dismiss pair leaves
 * nothing on screen.
 */
using Xunit;

public class DialogTests
{
    [Fact]
    public void AlertsAndTheTextPromptAnswerTheUser()
    {
        using (AppScene scene = new AppScene())
        {
            scene.Do("frames 1");
            string typed = null;
            // Kitchen, passed fourth, shows bracketed in the screen dump before the field's text
            // is replaced.
            scene.App.ShowTextPrompt("NAME THE PROJECT", "SAVE", text => typed = text, "Kitchen", "Project Name");
            Assert.Contains("[Kitchen]", scene.Do("screen"));
            scene.Do("call InputField:TextInput set_text \"Blue kitchen\"");
            scene.Do("call TextPromptDialog AcceptButtonPressed");
            Assert.Equal("Blue kitchen", typed);

            bool cancelled = false;
            // Only ButtonTwo gets a callback. One frame passes after it runs before the screen is
            // checked for the alert's removal.
            scene.App.ShowAlert("Delete Project?", "Delete", null, "Cancel", () => cancelled = true);
            Assert.Contains("\"Cancel\"", scene.Do("screen"));
            scene.Do("call AlertDialog ButtonTwoPressed");
            scene.Do("frames 1");
            Assert.True(cancelled);
            Assert.DoesNotContain("Delete Project?", scene.Do("screen"));

            scene.App.ShowAlert("Saved");
            // An alert given only a message has no second button, so the dump has no ButtonTwo
            // line.
            Assert.DoesNotContain("ButtonTwo\n", scene.Do("screen"));
            scene.Do("call AlertDialog ButtonOnePressed");

            // With 3 passed, the alert is still shown after 80 frames and gone after 100.
            scene.App.ShowTimedAlert(3, "Your enquiry has been sent", null, null);
            scene.Do("frames 80");
            Assert.Contains("Your enquiry has been sent", scene.Do("screen"));
            scene.Do("frames 20");
            Assert.DoesNotContain("Your enquiry has been sent", scene.Do("screen"));
        }
    }

    [Fact]
    public void BusyStaysUntilEveryRequestIsDismissedOrTheUserCancels()
    {
        int cancels = 0;
        ApplicationModel.UserCancelledBusyDialog countCancel = () => cancels++;
        // The event is static, so the handler is removed in finally. Otherwise it would keep
        // counting in later tests.
        ApplicationModel.OnUserCancelledBusy += countCancel;
        try
        {
            using (AppScene scene = new AppScene())
            {
                Assert.True(scene.RunUntil(() => GenieDataLibrary.Instance.IsAvailable()));
                scene.Do("frames 1");
                scene.App.ShowBusy("Loading...");
                scene.App.ShowBusy("Saving...", 2);
                // Two shows and one dismiss leave the later message up, since one request is still
                // open.
                scene.App.DismissBusy();
                Assert.Contains("\"Saving...\"", scene.Do("screen"));
                Assert.DoesNotContain("CancelButton", scene.Do("screen"));

                // The cancel button is not there at first; RunUntil is given 90 to wait for it.
                Assert.True(scene.RunUntil(() => scene.Do("screen").Contains("CancelButton"), 90));
                scene.Do("call BusyDialog CancelPressed");
                Assert.Equal(1, cancels);
                Assert.DoesNotContain("Saving...", scene.Do("screen"));

                scene.App.ShowBusy("Repainting...");
                scene.App.DismissBusy();
                Assert.DoesNotContain("Repainting...", scene.Do("screen"));
            }
        }
        finally
        {
            ApplicationModel.OnUserCancelledBusy -= countCancel;
        }
    }
}
