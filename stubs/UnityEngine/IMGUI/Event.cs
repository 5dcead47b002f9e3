// Stand-in for UnityEngine.Event (Unity's IMGUI module): the event an OnGUI pass is handling. The host's
// IMGUI passes (StandIn.GuiDriver) set Event.current for each pass; outside OnGUI it is null.
namespace UnityEngine
{
    public sealed class Event
    {
        private EventType _type;

        public Event()
        {
            _type = EventType.Ignore;
        }

        public Event(int displayIndex) : this()
        {
            this.displayIndex = displayIndex;
        }

        public Event(Event other)
        {
            // Copying from a null event gives an Ignore event in this stub, unlike Unity, which
            // throws an ArgumentException.
            if (other == null)
            {
                _type = EventType.Ignore;
                return;
            }
            _type = other._type;
            rawType = other.rawType;
            mousePosition = other.mousePosition;
            delta = other.delta;
            button = other.button;
            modifiers = other.modifiers;
            clickCount = other.clickCount;
            keyCode = other.keyCode;
            character = other.character;
            commandName = other.commandName;
            pointerType = other.pointerType;
            pressure = other.pressure;
            displayIndex = other.displayIndex;
        }

        public static Event current { get; set; }

        public EventType type
        {
            get => _type;
            set
            {
                _type = value;
                // rawType keeps the type the event was given, even after Use() marks it Used.
                if (value != EventType.Used)
                {
                    rawType = value;
                }
            }
        }

        public EventType rawType { get; private set; } = EventType.Ignore;
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public EventModifiers modifiers { get; set; }
        public int clickCount { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public string commandName { get; set; } = string.Empty;
        public PointerType pointerType { get; set; }
        public float pressure { get; set; }
        public int displayIndex { get; set; }

        public bool shift
        {
            get => (modifiers & EventModifiers.Shift) != 0;
            set => SetModifier(EventModifiers.Shift, value);
        }

        public bool control
        {
            get => (modifiers & EventModifiers.Control) != 0;
            set => SetModifier(EventModifiers.Control, value);
        }

        public bool alt
        {
            get => (modifiers & EventModifiers.Alt) != 0;
            set => SetModifier(EventModifiers.Alt, value);
        }

        public bool command
        {
            get => (modifiers & EventModifiers.Command) != 0;
            set => SetModifier(EventModifiers.Command, value);
        }

        public bool isMouse => _type == EventType.MouseDown || _type == EventType.MouseUp || _type == EventType.MouseMove
            || _type == EventType.MouseDrag || _type == EventType.ContextClick || _type == EventType.MouseEnterWindow
            || _type == EventType.MouseLeaveWindow;

        public bool isKey => _type == EventType.KeyDown || _type == EventType.KeyUp;

        public bool isScrollWheel => _type == EventType.ScrollWheel;

        /// <summary>
        /// Marks the event as handled: later controls in the same pass see EventType.Used. Layout and
        /// Repaint events can't be used, they go to every control.
        /// </summary>
        public void Use()
        {
            if (_type == EventType.Repaint || _type == EventType.Layout)
            {
                Debug.LogWarning("Event.Use() should not be called for events of type " + _type);
                return;
            }
            _type = EventType.Used;
        }

        public override string ToString()
        {
            if (isKey)
            {
                return "Event:" + _type + "   Character:" + (int)character + "   Modifiers:" + modifiers + "   KeyCode:" + keyCode;
            }
            if (isMouse)
            {
                return "Event: " + _type + "   Position: " + mousePosition + " Modifiers: " + modifiers;
            }
            return "Event: " + _type;
        }

        private void SetModifier(EventModifiers modifier, bool on)
        {
            modifiers = on ? modifiers | modifier : modifiers & ~modifier;
        }
    }
}
