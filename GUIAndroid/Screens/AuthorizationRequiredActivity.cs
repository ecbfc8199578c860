/*
 * Base activity for screens that close when the user is not authorized. Each resume subscribes to
 * AuthorizationManager's change event and checks the current state, and each pause unsubscribes,
 * so losing authorization finishes the activity with a shake transition.
 */
using Android.App;
using Android.Content;
using Android.OS;

using Core.BL.Managers;

namespace GUIAndroid.Screens {
    [Activity ()]
    public class AuthorizationRequiredActivity : SlidingMenuActivity {

        protected override void OnCreate (Bundle bundle) {
            base.OnCreate (bundle);
            }

        protected void OnAuthChanged (bool isAuthorized) {
            if (!isAuthorized) {
                Finish ();
                OverridePendingTransition (Resource.Animation.Slide_in_shake, Resource.Animation.Slide_out_shake);
                }
            }

        protected override void OnResume () {
            base.OnResume ();
            // Subscribing before the check means a change that arrives right after it is still
            // handled.
            AuthorizationManager.AuthorizationChanged += OnAuthChanged;
            if (!AuthorizationManager.IsAuthorized) {
                Finish ();
                OverridePendingTransition (Resource.Animation.Slide_in_shake, Resource.Animation.Slide_out_shake);
                }
            }

        protected override void OnPause () {
            base.OnPause ();
            AuthorizationManager.AuthorizationChanged -= OnAuthChanged;
            }

        }

    }
