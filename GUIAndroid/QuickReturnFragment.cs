/*
 * Slides a view inside a list fragment out of sight when the list scrolls toward later rows, and
 * back when it scrolls toward earlier rows. OnCreateView builds two property animators on that
 * view. OnScroll compares the first visible row index and the first child's top offset with the
 * values from the previous callback to choose which animator to start. The two listener classes
 * write the shared _state field as those animators start, end or are cancelled.
 */
using System. Collections. Generic;
using Android.Views;
using Android.OS;
using Android.Animation;
using Android.Widget;
using Android.Support.V4.App;
using Android.Views.Animations;
using Android.Runtime;
using Android.Graphics.Drawables;
using Android.Graphics;

namespace GUIAndroid
{
    public class QuickReturnFragment : Android.Support.V4.App.ListFragment, Android.Widget.AbsListView.IOnScrollListener
    {
        /// <summary>
        /// OnScroll switches on this value, but only the animator listeners assign it; OnScroll
        /// never does.
        /// </summary>
        private enum state
        {
            idle = 0, out_requested = 1, out_playing = 2, in_playing = 3
        }

        private state _state = state.idle;

        private ObjectAnimator _inAnimator;
        private ObjectAnimator _outAnimator;
        /// <summary>
        /// Top offset in pixels of the first visible child at the last OnScroll call; together with
        /// _prevFirstVisible it gives the scroll direction.
        /// </summary>
        private int _prevScrollY = 0;
        private int _prevFirstVisible = 0;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle icicle)
        {
            ViewGroup r_view = (ViewGroup)inflater.Inflate(XamarinPlatform.Android.Resource.Layout.quick_return_fragment, container, false);

            View to_move = r_view.FindViewById<View>(XamarinPlatform.Android.Resource.Id.fragment_display_text_view);
            // Both animators drive the same property, named by a string resource, on the same
            // view: this one moves it to a dimension resource's value, and the in animator moves
            // it back to 0.
            _outAnimator = ObjectAnimator.OfFloat(to_move, Scores.ApplicationResources.GetString(XamarinPlatform.Android.Resource.String.inanimator_lol_test), new float[] { Resources.GetDimension(XamarinPlatform.Android.Resource.Dimension.text_animation_position) });
            _inAnimator = ObjectAnimator.OfFloat(to_move, Scores.ApplicationResources.GetString(XamarinPlatform.Android.Resource.String.inanimator_lol_test), 0);

            // Each listener holds the fragment so it can write its _state.
            _outAnimator.AddListener(new animation_out_go_state(this));

            _inAnimator.AddListener(new animation_in_go_state(this));

            return r_view;
        }

        public override void OnViewCreated(View view, Bundle icicle)
        {
            base.OnViewCreated(view, icicle);
            var listView = ListView;
            // Registering here is safe because OnViewCreated runs after OnCreateView, so OnScroll
            // always finds both animators built.
            listView.SetOnScrollListener(this);

            var first_child_position = listView.FirstVisiblePosition;
            View first_child = listView.GetChildAt(first_child_position);
            if (first_child != null)
            {
                _ = first_child.Top;
            }
        }

        public void OnScroll(AbsListView list_view, int first_visible_child, int visibleItemCount, int totalItemCount)
        {
            // GetChildAt(0) is the topmost attached row; with no rows the offset falls back to 0.
            View first_child = list_view.GetChildAt(0);
            int newScrollY = (first_child == null) ? 0 : first_child.Top;

            switch (_state)
            {
                case state.idle:
                    // Content moving up counts as scrolling toward later rows: the same first row
                    // with a smaller top (for example -10 then -25), or a higher first index (for
                    // example 3 then 4). The running check keeps an out slide already in progress
                    // from being restarted.
                    if ((!is_animating_out() && first_visible_child == _prevFirstVisible && newScrollY < _prevScrollY)
                            || first_visible_child > _prevFirstVisible)
                    {
                        _outAnimator.Start();
                    }
                    break;

                case state.out_requested:
                    // The reverse test: the same first row with a larger top (for example -25 then
                    // -10), or a lower first index.
                    if ((!is_animating_in() && first_visible_child == _prevFirstVisible && newScrollY > _prevScrollY)
                            || first_visible_child < _prevFirstVisible)
                    {
                        _inAnimator.Start();
                    }
                    break;

                case state.out_playing:
                    if ((first_visible_child == _prevFirstVisible && newScrollY < _prevScrollY)
                            || first_visible_child > _prevFirstVisible)
                    {
                        // The in animator is cancelled before the out animator starts, so the out
                        // listener's start callback writes _state last.
                        _inAnimator.Cancel();
                        _outAnimator.Start();
                    }
                    break;

                case state.in_playing:
                    if ((first_visible_child == _prevFirstVisible && newScrollY > _prevScrollY)
                            || first_visible_child < _prevFirstVisible)
                    {
                        _outAnimator.Cancel();
                        _inAnimator.Start();
                    }
                    break;
            }
            // Saved on every call, whatever the state, so each comparison uses only the previous
            // callback's values.
            _prevFirstVisible = first_visible_child;
            _prevScrollY = newScrollY;
        }

        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {
        }

        /// <summary>
        /// IsStarted also covers an animator waiting out a start delay that is not yet running.
        /// </summary>
        private bool is_animating_out()
        {
            return _outAnimator.IsRunning || _outAnimator.IsStarted;
        }

        private bool is_animating_in()
        {
            return _inAnimator.IsRunning || _inAnimator.IsStarted;
        }

        /// <summary>
        /// Maps the in animator's lifecycle onto _state: its start sets out_playing, a normal end
        /// returns to idle, and a cancel sets out_requested so that OnScroll's out_requested case
        /// can start it again.
        /// </summary>
        private class animation_in_go_state : AnimatorListenerAdapter
        {
            QuickReturnFragment parent;
            public animation_in_go_state(QuickReturnFragment parent)
            {
                this.parent = parent;
            }

            public override void OnAnimationStart(Animator animator)
            {
                parent._state = state.out_playing;
            }

            public override void OnAnimationEnd(Animator animator)
            {
                parent._state = state.idle;
            }

            public override void OnAnimationCancel(Animator animator)
            {
                parent._state = state.out_requested;
            }

            public override void OnAnimationRepeat(Animator animator)
            {
            }
        }

        /// <summary>
        /// Maps the out animator's lifecycle onto _state: its start sets out_playing, a finished
        /// slide sets out_requested so that OnScroll then watches for scrolling back, and a cancel
        /// returns to idle.
        /// </summary>
        private class animation_out_go_state : AnimatorListenerAdapter
        {
            QuickReturnFragment parent;
            public animation_out_go_state(QuickReturnFragment parent)
            {
                this.parent = parent;
            }

            public override void OnAnimationStart(Animator animator)
            {
                parent._state = state.out_playing;
            }

            public override void OnAnimationEnd(Animator animator)
            {
                parent._state = state.out_requested;
            }

            public override void OnAnimationCancel(Animator animator)
            {
                parent._state = state.idle;
            }

            public override void OnAnimationRepeat(Animator animator)
            {
            }
        }
    }
}
