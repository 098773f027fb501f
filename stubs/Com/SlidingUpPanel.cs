// Stand-in for the AndroidSlidingUpPanel plugin (com.sothree.slidinguppanel): SlidingUpPanelLayout with its
// panel states; a state change slides the panel on the main looper, passing through Dragging, and tells
// the slide listeners and the PanelStateChanged event each previous and new state.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Com.Sothree.Slidinguppanel
{
    public class SlidingUpPanelLayout : ViewGroup
    {
        public sealed class PanelState : Java.Lang.Object
        {
            public static readonly PanelState Expanded = new PanelState("EXPANDED", 1f), Collapsed = new PanelState("COLLAPSED", 0f),
                Anchored = new PanelState("ANCHORED", -2f), Hidden = new PanelState("HIDDEN", -1f), Dragging = new PanelState("DRAGGING", 0f);
            readonly string _name;
            internal readonly float Offset;
            PanelState(string name, float offset) { _name = name; Offset = offset; }
            public override string ToString() => _name;
            public string Name() => _name;
            public static PanelState[] Values() => new[] { Expanded, Collapsed, Anchored, Hidden, Dragging };
            /// <summary>The state of the Java name ("EXPANDED"), as Enum.valueOf.</summary>
            public static PanelState ValueOf(string name) => Array.Find(Values(), v => v._name == name) ?? throw new Java.Lang.Exception("No enum constant " + name);
        }

        public interface IPanelSlideListener
        {
            void OnPanelSlide(View panel, float slideOffset);
            void OnPanelStateChanged(View panel, PanelState previousState, PanelState newState);
        }

        public class PanelStateChangedEventArgs : EventArgs
        {
            public PanelStateChangedEventArgs(View panel, PanelState previousState, PanelState newState) { Panel = panel; PreviousState = previousState; NewState = newState; }
            public View Panel { get; }
            public PanelState PreviousState { get; }
            public PanelState NewState { get; }
        }

        public SlidingUpPanelLayout(Context context) : this(context, null) { }
        public SlidingUpPanelLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // The first layout pass comes after the current work on the main thread; before it a state is just set.
            Stubs.Device.Looper.Post(() => _laidOut = true);
        }
        public SlidingUpPanelLayout(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }

        bool _laidOut;
        PanelState _state = PanelState.Collapsed;
        readonly List<IPanelSlideListener> _listeners = new List<IPanelSlideListener>();

        public float AnchorPoint { get; set; } = 1f;
        public bool TouchEnabled { get; set; } = true;
        public event EventHandler<PanelStateChangedEventArgs> PanelStateChanged;
        public void AddPanelSlideListener(IPanelSlideListener listener) { if (listener != null) _listeners.Add(listener); }

        public PanelState GetPanelState() => _state;

        /// <summary>Slides the panel to the state (ignored while disabled, dragging or already there).</summary>
        public void SetPanelState(PanelState state)
        {
            if (state == null || state == PanelState.Dragging) throw new Java.Lang.Exception("Panel state cannot be null or DRAGGING.");
            if (!Enabled || state == _state || _state == PanelState.Dragging) return;
            if (!_laidOut) { _state = state; return; }
            Slide(state);
        }

        /// <summary>The panel moves over frames: Dragging with slide callbacks, then the state it settles in.</summary>
        internal void Slide(PanelState state)
        {
            var looper = Stubs.Device.Looper;
            looper.Post(() =>
            {
                if (_state != PanelState.Dragging) SetStateInternal(PanelState.Dragging);
                float offset = state == PanelState.Anchored ? AnchorPoint : state.Offset;
                foreach (var l in _listeners.ToArray()) l.OnPanelSlide(this, offset);
            });
            looper.Post(() => SetStateInternal(state), 50);
        }

        void SetStateInternal(PanelState state)
        {
            var previous = _state;
            if (previous == state) return;
            _state = state;
            foreach (var l in _listeners.ToArray()) l.OnPanelStateChanged(this, previous, state);
            PanelStateChanged?.Invoke(this, new PanelStateChangedEventArgs(this, previous, state));
        }
    }
}
