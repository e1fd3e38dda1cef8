/*
 * Implements a split button as a user control built from two child buttons. The main button shows
 * and clicks the first item of an observable item collection, and the narrow arrow button opens a
 * drop-down menu listing every other item. SplitButtonItemCollection forwards each insert, remove,
 * replace and clear to the control, which mirrors the change onto the main button for index 0 or
 * onto the menu at index minus one. Item property changes flow back the same way. Picking a menu
 * entry raises Click and then moves that item to index 0, so it becomes the main button. Mouse and
 * state handlers set flags, UpdateColor turns them into colours held in fields, and the paint
 * handlers and a private ToolStripRenderer draw with those colours.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace CybeNix.GUI.Controls
{
    [DefaultEvent("Click")]
    public partial class SplitButton : UserControl
    {
        #region Variables

        /// <summary>
        /// Width in pixels of the arrow button; UpdateUI subtracts it, together with
        /// BorderThickness, from the main button's width.
        /// </summary>
        private const int ArrowWidth = 12;

        private const int BorderThickness = 2;

        /// <summary>
        /// Item 0 is the one shown on the main button; the built-in menu holds items 1 to n in the
        /// same order.
        /// </summary>
        private SplitButtonItemCollection _items;
        /// <summary>
        /// Built-in menu mirroring items 1 to n, so menu position p corresponds to item p + 1.
        /// </summary>
        private ContextMenuStrip _contextMenuStrip;
        /// <summary>
        /// Optional menu supplied by the host; while UseCustomContextMenu is set, ShowMenu opens it
        /// instead of the built-in one.
        /// </summary>
        private ContextMenuStrip _customContextMenuStrip;

        /// <summary>
        /// Starts true and is cleared by ShowMenu the first time it shows the custom menu.
        /// </summary>
        private bool _showMenu = true;

        /// <summary>
        /// Shared renderer: the colour property setters below push their values into it so menu
        /// entries match the button.
        /// </summary>
        private SplitButtonRenderer _renderer;

        private Image _currentButtonDisabledImage;

        /// <summary>
        /// _showSplit and _checked both take part in the arrow visibility test in UpdateUI;
        /// _readOnly blocks clicks and selects the disabled colours.
        /// </summary>
        private bool _checked = false;
        private bool _showSplit = true;
        private bool _readOnly = false;

        /// <summary>
        /// Pointer state flags set by the mouse handlers and read by UpdateColor; _mainHover covers
        /// the whole control, including both child buttons.
        /// </summary>
        private bool _mainDown = false;
        private bool _mainHover = false;
        private bool _arrowDown = false;

        /// <summary>
        /// Colour settings; those the menu also needs are copied into the renderer by their
        /// setters.
        /// </summary>
        private Color _foreDownColor;
        private Color _foreDisabledColor;

        private Color _backColor;
        private Color _backHoverColor;
        private Color _backDownColor;
        private Color _backCheckedColor;

        private Color _borderCheckedColor;

        private Color _arrowColor;
        private Color _arrowHoverColor;

        /// <summary>
        /// Computed by UpdateColor and read by the paint handlers for the main text and the arrow
        /// triangle; no property sets them directly.
        /// </summary>
        private Color _splitButtonMainColor;
        private Color _splitButtonArrowColor;

        /// <summary>
        /// Holds only the tooltip of the main button; menu entries carry their own ToolTipText.
        /// </summary>
        private ToolTip _toolTip = new ToolTip();

        /// <summary>
        /// This Click hides the inherited Control.Click, so code that holds the control as a
        /// Control subscribes to the base event rather than this one.
        /// </summary>
        public event EventHandler<ClickEventArgs> Click;
        public event EventHandler<SelectedChangedEventArgs> SelectedChanged;
        public event EventHandler<EventArgs> CheckedChanged;

        private bool _useCustomContextMenu = false;

        private bool _autoCheck = false;
        private bool _actAsComboBox = false;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the item collection and the built-in menu, wires the shared renderer and the menu
        /// click handler, then sets the default colours on the child buttons, the renderer and the
        /// fields before the first UpdateUI. InitializeComponent comes first because mainButton and
        /// arrowButton are created there.
        /// </summary>
        public SplitButton()
        {
            InitializeComponent();
            _items = new SplitButtonItemCollection(this);

            _contextMenuStrip = new ContextMenuStrip();

            _renderer = new SplitButtonRenderer();

            _contextMenuStrip.Renderer = _renderer;

            _contextMenuStrip.ItemClicked += _contextMenuStrip_ItemClicked;


            _showMenu = true;
            _showSplit = true;

            mainButton.FlatAppearance.BorderSize = 0;
            arrowButton.FlatAppearance.BorderSize = 0;

            _renderer.ForeColor = this.ForeColor;

            _foreDownColor = Color.White;
            _renderer.ForeDownColor = _foreDownColor;

            _foreDisabledColor = Color.LightGray;
            _renderer.ForeDisabledColor = _foreDisabledColor;

            // Rebuilds the inherited back colour from its red, green and blue parts only, which
            // makes it fully opaque; the children, the menu and _backColor start with it before
            // base.BackColor is switched to transparent.
            Color color = Color.FromArgb(base.BackColor.R, base.BackColor.G, base.BackColor.B);

            mainButton.BackColor = color;
            arrowButton.BackColor = color;
            _backColor = color;

            _contextMenuStrip.BackColor = color;
            _renderer.ContextMenuStripBackColor = color;


            _backHoverColor = Color.LightGray;
            _renderer.BackHoverColor = _backHoverColor;

            _backDownColor = Color.DeepSkyBlue;
            _renderer.BackDownColor = _backDownColor;

            _backCheckedColor = Color.Gainsboro;
            _borderCheckedColor = Color.DeepSkyBlue;

            _arrowColor = Color.DarkGray;
            _arrowHoverColor = Color.DeepSkyBlue;

            // WinForms rejects Color.Transparent as a BackColor unless this style is enabled, so
            // the style must be set before the next line.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            base.BackColor = Color.Transparent;

            UpdateUI();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Content serialization makes the designer write out the items themselves, since the
        /// property has no setter.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public SplitButtonItemCollection Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Hiding the split through UpdateUI gives the main button the full control width.
        /// </summary>
        public bool ShowSplit
        {
            get { return _showSplit; }
            set
            {
                if (_showSplit != value)
                {
                    _showSplit = value;
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// A non-null menu turns UseCustomContextMenu on and null turns it off. The shared renderer
        /// is assigned only when the menu's RenderMode is not Custom, so a menu with its own custom
        /// renderer keeps it.
        /// </summary>
        public ContextMenuStrip CustomContextMenuStrip
        {
            set
            {
                _customContextMenuStrip = value;
                if (_customContextMenuStrip != null)
                {
                    if (_customContextMenuStrip.RenderMode != ToolStripRenderMode.Custom)
                        _customContextMenuStrip.Renderer = _renderer;
                    UseCustomContextMenu = true;
                }
                else
                {
                    UseCustomContextMenu = false;
                }
                this.Invalidate();
            }
            get
            {
                return _customContextMenuStrip;
            }
        }

        /// <summary>
        /// Besides choosing the menu in ShowMenu, this flag lets UpdateUI show the arrow with one
        /// item or none, as long as ShowSplit is on and Checked is off; it can be set independently
        /// of CustomContextMenuStrip.
        /// </summary>
        public bool UseCustomContextMenu
        {
            get { return _useCustomContextMenu; }
            set { _useCustomContextMenu = value; }
        }

        /// <summary>
        /// A change recolours without invalidating, relays out (a checked button hides the arrow)
        /// and then raises CheckedChanged; setting the same value does nothing.
        /// </summary>
        public bool Checked
        {
            get
            {
                return _checked;
            }
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    UpdateColor(false);
                    UpdateUI();
                    OnCheckedChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// When true, each Click from the main button or a menu entry toggles Checked right after
        /// the Click event.
        /// </summary>
        public bool AutoCheck
        {
            get { return _autoCheck; }
            set { _autoCheck = value; }
        }

        /// <summary>
        /// When true, clicking the main button opens the menu instead of raising Click, and
        /// pressing it shows the down colours over the whole control.
        /// </summary>
        public bool ActAsComboBox
        {
            get { return _actAsComboBox; }
            set
            {
                _actAsComboBox = value;

            }
        }

        /// <summary>
        /// Blocks both click paths and paints with the disabled colours, but hover and press flags
        /// are still tracked.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            set
            {
                _readOnly = value;
                UpdateColor();
            }
        }

        /// <summary>
        /// The selected item is the one at index 0, and the getter returns null on an empty
        /// collection. Setting an id moves that item to the front, which raises SelectedChanged;
        /// null is ignored, and an unknown id gives index -1, so the indexer in MoveToFirstPosition
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public string SelectedButtonId
        {
            get
            {
                if (_items.Count == 0)
                    return null;

                return _items[0].Id;
            }
            set
            {
                if (value != null)
                {
                    int index = _items.IndexOf(value);
                    MoveToFirstPosition(index);
                }
            }
        }

        /// <summary>
        /// The CurrentButton setters write both to the main button and to item 0. Writing to item 0
        /// raises PropertyChanged, which calls UpdateButton(0) and sets this property again; that
        /// second write stores an equal value in the item, which raises nothing, so the loop stops
        /// after one round.
        /// </summary>
        [Browsable(true)]
        public string CurrentButtonText
        {
            get
            {
                return mainButton.Text;
            }
            set
            {
                mainButton.Text = value;

                if (_items.Count != 0)
                {
                    this._items[0].Text = value;
                }
            }
        }

        /// <summary>
        /// Also recolours and repaints, since the image and its disabled form are drawn by
        /// mainButton_PaintText.
        /// </summary>
        public Image CurrentButtonImage
        {
            get
            {
                return mainButton.Image;
            }
            set
            {
                mainButton.Image = value;

                if (_items.Count != 0)
                {
                    _items[0].Image = value;
                }

                UpdateColor();
            }
        }

        /// <summary>
        /// Drawn in place of the main image while the control or the current item is disabled; when
        /// null, the image returned by GuiUtilities.ToGrayScale is drawn instead.
        /// </summary>
        public Image CurrentButtonDisabledImage
        {
            get { return _currentButtonDisabledImage; }
            set
            {
                _currentButtonDisabledImage = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Stored in _toolTip against the main button rather than in a field, and read back from
        /// there.
        /// </summary>
        public string CurrentButtonToolTipText
        {
            get
            {
                return _toolTip.GetToolTip(mainButton);
            }
            set
            {
                _toolTip.SetToolTip(mainButton, value);

                if (_items.Count != 0)
                {
                    _items[0].ToolTipText = value;
                }
            }
        }

        /// <summary>
        /// Besides the child button, this feeds UpdateColor, which gives the main part the normal
        /// back colour and the disabled text colour while false.
        /// </summary>
        public bool CurrentButtonEnabled
        {
            get
            {
                return mainButton.Enabled;
            }
            set
            {
                mainButton.Enabled = value;

                if (_items.Count != 0)
                {
                    _items[0].Enabled = value;
                }
            }
        }

        /// <summary>
        /// Also passed to the renderer so menu text follows it; being new rather than override, it
        /// is bypassed through a Control reference.
        /// </summary>
        public new Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                _renderer.ForeColor = value;
            }
        }

        public Color ForeDownColor
        {
            get
            {
                return _foreDownColor;
            }
            set
            {
                _foreDownColor = value;
                _renderer.ForeDownColor = value;
                UpdateColor();
            }
        }

        public Color ForeDisabledColor
        {
            get
            {
                return _foreDisabledColor;
            }
            set
            {
                _foreDisabledColor = value;
                _renderer.ForeDisabledColor = value;
                UpdateColor();
            }
        }

        /// <summary>
        /// Kept in _backColor rather than base.BackColor, which UpdateColor switches between
        /// transparent and the state colours; through a Control reference the base property is used
        /// instead.
        /// </summary>
        public new Color BackColor
        {
            get
            {
                return _backColor;
            }
            set
            {
                _backColor = value;
                _renderer.ContextMenuStripBackColor = value;
                UpdateColor();
            }
        }

        public Color BackHoverColor
        {
            get
            {
                return _backHoverColor;
            }
            set
            {
                _backHoverColor = value;
                _renderer.BackHoverColor = value;
                UpdateColor();
            }
        }

        public Color BackDownColor
        {
            get
            {
                return _backDownColor;
            }
            set
            {
                _backDownColor = value;
                _renderer.BackDownColor = value;
                UpdateColor();
            }
        }

        /// <summary>
        /// Used by UpdateColor for the checked state, including the back of a checked main button
        /// while disabled or read-only.
        /// </summary>
        public Color BackCheckedColor
        {
            get
            {
                return _backCheckedColor;
            }
            set
            {
                _backCheckedColor = value;
                UpdateColor();
            }
        }

        /// <summary>
        /// Outline drawn one pixel inside the main button's edge while Checked.
        /// </summary>
        public Color BorderCheckedColor
        {
            get
            {
                return _borderCheckedColor;
            }
            set
            {
                _borderCheckedColor = value;
                UpdateColor();
            }
        }

        /// <summary>
        /// ArrowColor is the idle arrow colour; ArrowHoverColor is used while the pointer is over
        /// the control.
        /// </summary>
        public Color ArrowColor
        {
            get
            {
                return _arrowColor;
            }
            set
            {
                _arrowColor = value;
                UpdateColor();
            }
        }

        public Color ArrowHoverColor
        {
            get
            {
                return _arrowHoverColor;
            }
            set
            {
                _arrowHoverColor = value;
                UpdateColor();
            }
        }

        /// <summary>
        /// Copied to both child buttons, since they cover the control's area and show their own
        /// cursor.
        /// </summary>
        public new Cursor Cursor
        {
            get
            {
                return base.Cursor;
            }
            set
            {
                base.Cursor = value;
                mainButton.Cursor = value;
                arrowButton.Cursor = value;
            }
        }

        #endregion

        #region Hide anchor

        /// <summary>
        /// Does not call the base implementation, so ParentChanged handlers on this control are not
        /// raised from here.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
        }

        #endregion

        #region General Side Functions

        /// <summary>
        /// Called by the collection after the item is already in _items, so Count includes it. The
        /// first item ever inserted only fills the main button. Inserting at 0 into a non-empty
        /// list pushes the old first item, now at index 1, into menu position 0 and puts the new
        /// item on the main button; any other index goes to menu position index - 1. Example: items
        /// A, B plus C at 0 give menu [A, B] and C on the main button.
        /// </summary>
        void InsertButton(int index, SplitButtonItem splitButtonItem)
        {
            if (_items.Count == 1 && index == 0)
            {
                CurrentButtonImage = splitButtonItem.Image;
                CurrentButtonText = splitButtonItem.Text;
                CurrentButtonToolTipText = splitButtonItem.ToolTipText;
                CurrentButtonEnabled = splitButtonItem.Enabled;
                UpdateUI();
                return;
            }

            if (_contextMenuStrip != null)
            {
                if (index == 0)
                {
                    // ImageScaling None keeps each entry's image at its own size, as the main
                    // button draws its image unscaled.
                    _contextMenuStrip.Items.Insert(0, new ToolStripMenuItem(Items[index + 1].Text, Items[index + 1].Image) { ToolTipText = Items[index + 1].ToolTipText, Enabled = Items[index + 1].Enabled, ImageScaling = ToolStripItemImageScaling.None });

                    CurrentButtonImage = splitButtonItem.Image;
                    CurrentButtonText = splitButtonItem.Text;

                    CurrentButtonToolTipText = splitButtonItem.ToolTipText;
                    CurrentButtonEnabled = splitButtonItem.Enabled;
                }
                else
                {
                    _contextMenuStrip.Items.Insert(index - 1, new ToolStripMenuItem(Items[index].Text, Items[index].Image) { ToolTipText = Items[index].ToolTipText, Enabled = Items[index].Enabled, ImageScaling = ToolStripItemImageScaling.None });
                }

                UpdateUI();
            }
        }

        /// <summary>
        /// Runs after the item has left _items. Removing index 0 copies the new first item onto the
        /// main button and drops menu position 0, which was mirroring it; if the list is now empty
        /// the old values stay, but UpdateUI hides the main button. Other indices remove menu
        /// position index - 1.
        /// </summary>
        void RemoveButton(int index)
        {
            if (index == 0)
            {
                if (this._items.Count != 0)
                {
                    CurrentButtonImage = this._items[0].Image;
                    CurrentButtonText = this._items[0].Text;
                    CurrentButtonToolTipText = this._items[0].ToolTipText;
                    CurrentButtonEnabled = this._items[0].Enabled;
                }

                if (_contextMenuStrip.Items.Count != 0)
                {
                    _contextMenuStrip.Items.RemoveAt(0);
                }
            }
            else
            {
                _contextMenuStrip.Items.RemoveAt(index - 1);
            }

            UpdateUI();
        }

        /// <summary>
        /// Pushes an item's current values to where it is shown: the main button for index 0,
        /// otherwise menu entry index - 1; no relayout happens here.
        /// </summary>
        void UpdateButton(int index, SplitButtonItem splitButtonItem)
        {
            if (index == 0)
            {
                string text = splitButtonItem.Text;
                Image image = splitButtonItem.Image;

                CurrentButtonText = text;
                CurrentButtonImage = image;
                CurrentButtonToolTipText = splitButtonItem.ToolTipText;
                CurrentButtonEnabled = splitButtonItem.Enabled;
            }
            else
            {
                _contextMenuStrip.Items[index - 1].Text = splitButtonItem.Text;
                _contextMenuStrip.Items[index - 1].Image = splitButtonItem.Image;
                _contextMenuStrip.Items[index - 1].ToolTipText = splitButtonItem.ToolTipText;
                _contextMenuStrip.Items[index - 1].Enabled = splitButtonItem.Enabled;
            }
        }

        /// <summary>
        /// Only the menu needs clearing; the main button keeps its last values, but UpdateUI hides
        /// it because the collection is empty.
        /// </summary>
        void ClearItems()
        {
            _contextMenuStrip.Items.Clear();

            UpdateUI();
        }

        private void MoveToFirstPosition(SplitButtonItem item)
        {
            MoveToFirstPosition(item.Id);
        }

        private void MoveToFirstPosition(string id)
        {
            int index = _items.IndexOf(id);
            MoveToFirstPosition(index);
        }

        /// <summary>
        /// Reorders through RemoveAt and Insert, so the collection hooks rebuild the main button
        /// and menu and re-subscribe PropertyChanged; SelectedChanged is raised only when the item
        /// moves. Example: items A, B, C with index 2 become C, A, B, with C on the main button and
        /// menu [A, B].
        /// </summary>
        private void MoveToFirstPosition(int index)
        {
            if (index != 0)
            {
                SplitButtonItem item = this._items[index];

                this._items.RemoveAt(index);
                this._items.Insert(0, item);

                OnSelectedChanged(new SelectedChangedEventArgs(item.Id, item));
            }
        }

        #endregion

        #region Basic Side Functions

        /// <summary>
        /// Opens below the main button's left edge, using the custom menu when enabled and set,
        /// otherwise the built-in menu, which is skipped when it has no entries.
        /// </summary>
        private void ShowMenu()
        {
            if (UseCustomContextMenu && _customContextMenuStrip != null)
            {
                _customContextMenuStrip.Show(mainButton, 0, mainButton.Height);

                // _showMenu starts true, so this second Show happens only on the first call.
                if (_showMenu)
                {
                    _customContextMenuStrip.Show(mainButton, 0, mainButton.Height);
                    _showMenu = false;
                }
            }
            else
            {
                if (_contextMenuStrip.Items.Count != 0)
                    _contextMenuStrip.Show(mainButton, 0, mainButton.Height);
            }
        }

        #endregion

        #region Button Action

        /// <summary>
        /// Handles the main button, which is visible only while the collection has items, so
        /// Items[0] exists when it is clicked.
        /// </summary>
        private void Button_Click(object sender, EventArgs e)
        {
            if (!ReadOnly)
            {
                if (ActAsComboBox)
                {
                    ShowMenu();
                }
                else
                {
                    OnClick(new ClickEventArgs(this.Items[0].Id, this.Items[0]));
                    if (AutoCheck)
                        Checked ^= true;
                }
            }
        }

        /// <summary>
        /// Handles the arrow button; it opens the menu whether or not ActAsComboBox is set.
        /// </summary>
        private void CheckBox_Click(object sender, EventArgs e)
        {
            if (!ReadOnly)
            {
                ShowMenu();
            }
        }

        /// <summary>
        /// Converts the menu position back to a collection index, raises Click for that item and
        /// then makes it the main item, so Click handlers still see the old order in Items.
        /// Example: clicking menu position 1 selects item 2.
        /// </summary>
        private void _contextMenuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            int index = _contextMenuStrip.Items.IndexOf(e.ClickedItem);
            ++index; // index of item should be increased by 1, because the _items[0] is binded to the splitButton itself
            OnClick(new ClickEventArgs(this.Items[index].Id, this.Items[index]));
            MoveToFirstPosition(this.Items[index]);
            if (AutoCheck)
                Checked ^= true;
        }

        #endregion

        #region Events

        /// <summary>
        /// These raise the events directly and are not virtual, so subclasses hook in by
        /// subscribing.
        /// </summary>
        protected void OnClick(ClickEventArgs e)
        {
            if (Click != null)
                Click(this, e);
        }

        protected void OnSelectedChanged(SelectedChangedEventArgs e)
        {
            if (SelectedChanged != null)
                SelectedChanged(this, e);
        }

        protected void OnCheckedChanged(EventArgs e)
        {
            if (CheckedChanged != null)
                CheckedChanged(this, e);
        }

        #endregion

        #region Draw Actions

        /// <summary>
        /// Lays out the children from the control size and state. The arrow shows only with
        /// ShowSplit on, Checked off, and either a custom menu or more than one item. Example: at
        /// the default width of 116, the main button is 116 - 12 - 2 + 1 = 103 wide and the arrow
        /// sits at 104, 12 wide, ending at 116.
        /// </summary>
        private void UpdateUI()
        {
            mainButton.Visible = _items != null && _items.Count != 0;
            mainButton.Height = this.Height;

            if (_showSplit && !_checked && (UseCustomContextMenu || (_items != null && _items.Count > 1)))
            {
                arrowButton.Visible = true;

                mainButton.Width = this.Width - ArrowWidth - BorderThickness + 1;

                arrowButton.Height = mainButton.Height;
                arrowButton.Width = ArrowWidth;
                arrowButton.Left = mainButton.Width + 1;
            }
            else
            {
                arrowButton.Visible = false;
                mainButton.Width = this.Width;
            }

            if (_contextMenuStrip != null)
            {
                _contextMenuStrip.AutoSize = true;
                // Switching AutoSize on and then off lets each entry take its natural size before
                // its width is fixed to the control width, which only holds while AutoSize is off.
                foreach (ToolStripItem item in _contextMenuStrip.Items)
                {
                    item.AutoSize = true;
                    item.AutoSize = false;
                    item.Width = this.Width;
                }
                _contextMenuStrip.AutoSize = false;

                _contextMenuStrip.Width = this.Width;
            }
        }

        private void UpdateColor()
        {
            UpdateColor(true);
        }

        /// <summary>
        /// Maps the state flags to the child back colours, base.BackColor and the two paint
        /// colours. It checks in order: disabled or read-only, no hover (checked or not), arrow
        /// pressed, main pressed, plain hover. On the enabled path a disabled current item then
        /// overrides the main part. Pass false to skip the repaint.
        /// </summary>
        private void UpdateColor(bool invalidate)
        {
            if (!Enabled || ReadOnly)
            {
                if (Checked)
                {
                    mainButton.BackColor = _backCheckedColor;
                    _splitButtonMainColor = _foreDisabledColor;
                }
                else
                {
                    mainButton.BackColor = _backColor;
                    arrowButton.BackColor = _backColor;

                    _splitButtonMainColor = _foreDisabledColor;
                    _splitButtonArrowColor = _foreDisabledColor;

                    base.BackColor = Color.Transparent;
                }
            }
            else
            {
                if (!_mainHover)
                {
                    if (!_checked)
                    {
                        mainButton.BackColor = _backColor;
                        arrowButton.BackColor = _backColor;

                        _splitButtonMainColor = ForeColor;
                        _splitButtonArrowColor = _arrowColor;

                        base.BackColor = Color.Transparent;
                    }
                    else
                    {
                        mainButton.BackColor = _backCheckedColor;
                        arrowButton.BackColor = _backCheckedColor;

                        _splitButtonMainColor = ForeColor;
                        _splitButtonArrowColor = _arrowColor;

                        base.BackColor = _backCheckedColor;
                    }
                }
                else if (_arrowDown)
                {
                    // Pressing the arrow, or the main button in combo mode, paints the whole
                    // control in the down colours.
                    mainButton.BackColor = _backDownColor;
                    arrowButton.BackColor = _backDownColor;

                    _splitButtonMainColor = _foreDownColor;
                    _splitButtonArrowColor = _foreDownColor;
                    base.BackColor = _backDownColor;
                }
                else if (_mainDown)
                {
                    // Only the main part takes the down colours; the arrow stays in the hover
                    // colour.
                    mainButton.BackColor = _backDownColor;
                    arrowButton.BackColor = _backHoverColor;

                    _splitButtonMainColor = _foreDownColor;
                    _splitButtonArrowColor = _arrowColor;

                    base.BackColor = Color.Transparent;
                }
                else
                {
                    mainButton.BackColor = _backHoverColor;
                    arrowButton.BackColor = _backHoverColor;

                    _splitButtonMainColor = ForeColor;
                    _splitButtonArrowColor = _arrowHoverColor;

                    base.BackColor = Color.Transparent;
                }

                if (!CurrentButtonEnabled)
                {
                    mainButton.BackColor = _backColor;
                    _splitButtonMainColor = _foreDisabledColor;
                }
            }

            if (invalidate)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// The base Invalidate() does not invalidate child controls, so both buttons are
        /// invalidated explicitly; as a new method, this runs only through a SplitButton reference.
        /// </summary>
        public new void Invalidate()
        {
            mainButton.Invalidate();
            base.Invalidate();
            arrowButton.Invalidate();
        }

        private void SplitButton_SizeChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void SplitButton_EnabledChanged(object sender, EventArgs e)
        {
            UpdateColor();
        }

        private void SplitButton_MouseEnter(object sender, EventArgs e)
        {
            _mainHover = true;
            UpdateColor();
        }

        /// <summary>
        /// Moving from the user control onto a child button also fires MouseLeave, so hover is
        /// recomputed from the cursor position and stays true while the pointer is anywhere over
        /// the control.
        /// </summary>
        private void SplitButton_MouseLeave(object sender, EventArgs e)
        {
            _mainHover = this.ClientRectangle.Contains(this.PointToClient(Cursor.Position));
            UpdateColor();
        }

        /// <summary>
        /// The designer wires MouseEnter and MouseLeave of both child buttons to these two
        /// handlers.
        /// </summary>
        private void arrowButton_MouseEnter(object sender, EventArgs e)
        {
            _mainHover = true;
            UpdateColor();
        }

        private void arrowButton_MouseLeave(object sender, EventArgs e)
        {
            _mainHover = this.ClientRectangle.Contains(this.PointToClient(Cursor.Position));
            UpdateColor();
        }

        /// <summary>
        /// In combo mode a press on the main button counts as an arrow press, so the whole control
        /// shows the down colours.
        /// </summary>
        private void mainButton_MouseDown(object sender, MouseEventArgs e)
        {
            if (ActAsComboBox)
                _arrowDown = true;
            else
                _mainDown = true;
            UpdateColor();
        }

        private void arrowButton_MouseDown(object sender, MouseEventArgs e)
        {
            _arrowDown = true;
            UpdateColor();
        }

        /// <summary>
        /// Clears both flags in combo mode to match mainButton_MouseDown.
        /// </summary>
        private void mainButton_MouseUp(object sender, MouseEventArgs e)
        {
            _mainDown = false;
            if (ActAsComboBox)
                _arrowDown = false;
            UpdateColor();
        }

        private void arrowButton_MouseUp(object sender, MouseEventArgs e)
        {
            _arrowDown = false;
            UpdateColor();
        }

        /// <summary>
        /// Wired to the user control's own Paint. With no items the main button is hidden, so
        /// placeholder text is drawn on the control itself in the current main colour.
        /// </summary>
        private void mainButton_Paint(object sender, PaintEventArgs e)
        {
            if (_items.Count == 0)
            {
                string text = "No buttons defined";
                SizeF textSize = e.Graphics.MeasureString(text, Font);
                e.Graphics.DrawString(text, Font, new SolidBrush(_splitButtonMainColor), 1, (this.Height - textSize.Height) / 2);
            }
        }

        /// <summary>
        /// Wired to the main button's Paint and draws over the button's own rendering. It fills the
        /// clip area with the current back colour, adds the checked outline, then draws the image
        /// at x = 2 and the text after it, both centred vertically. Example: height 31 and a 16
        /// pixel image put the image at y = Math.Round(7.5) = 8 and the text at x = 2 + 16 + 2 =
        /// 20.
        /// </summary>
        private void mainButton_PaintText(object sender, PaintEventArgs e)
        {
            e.Graphics.FillRectangle(new SolidBrush(mainButton.BackColor), e.ClipRectangle);

            if (Checked)
            {
                e.Graphics.DrawRectangle(new Pen(_borderCheckedColor), new Rectangle(0, 0, mainButton.Width - 1, mainButton.Height - 1));
            }

            if (mainButton.Image != null)
            {
                // The disabled image is drawn unscaled but clipped to a rectangle sized from the
                // normal image.
                if (!Enabled || !CurrentButtonEnabled)
                {
                    if (_currentButtonDisabledImage != null)
                    {
                        e.Graphics.DrawImageUnscaledAndClipped(_currentButtonDisabledImage, new Rectangle(2, (int)Math.Round((this.Height - mainButton.Image.Height) / 2.0), mainButton.Image.Width, mainButton.Image.Height));
                    }
                    else
                    {
                        Image image = GuiUtilities.ToGrayScale(mainButton.Image, true);
                        e.Graphics.DrawImageUnscaledAndClipped(image, new Rectangle(2, (int)Math.Round((this.Height - mainButton.Image.Height) / 2.0), mainButton.Image.Width, mainButton.Image.Height));
                    }
                }
                else
                {
                    e.Graphics.DrawImageUnscaledAndClipped(mainButton.Image, new Rectangle(2, (int)Math.Round((this.Height - mainButton.Image.Height) / 2.0), mainButton.Image.Width, mainButton.Image.Height));
                }
            }

            if (!(String.IsNullOrEmpty(CurrentButtonText)))
            {
                SizeF textSize = e.Graphics.MeasureString(CurrentButtonText, Font);

                int textPosition = mainButton.Image != null ? 2 + mainButton.Image.Width + 2 : 2;

                e.Graphics.DrawString(CurrentButtonText, Font, new SolidBrush(_splitButtonMainColor), textPosition, (this.Height - textSize.Height) / 2);
            }
        }

        /// <summary>
        /// Fills the arrow button and draws a small downward triangle in its middle. Example: width
        /// 12 and height 31 give the points (9, 14), (3, 14) and (6, 17).
        /// </summary>
        private void arrowButton_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.FillRectangle(new SolidBrush(arrowButton.BackColor), e.ClipRectangle);

            int width = arrowButton.Width;
            int height = arrowButton.Height;

            int pWidth = 6;
            int pHeight = 3;

            e.Graphics.FillPolygon(new SolidBrush(_splitButtonArrowColor), new Point[] { new Point((width - pWidth) / 2 + pWidth, (height - pHeight) / 2), new Point((width - pWidth) / 2, (height - pHeight) / 2), new Point(width / 2, (height - pHeight) / 2 + pHeight) });
        }

        #endregion

        #region Componenets Events
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Item Collection

        /// <summary>
        /// Every insert, remove, replace and clear calls back into the owning SplitButton after the
        /// list itself has changed, and the collection listens to each contained item's
        /// PropertyChanged.
        /// </summary>
        public class SplitButtonItemCollection : Collection<SplitButtonItem>
        {
            SplitButton _splitButton;

            public SplitButtonItemCollection(SplitButton splitButton)
            {
                _splitButton = splitButton;
            }

            /// <summary>
            /// Throws ArgumentException when no item matches, unlike GetById, which returns null.
            /// </summary>
            public SplitButtonItem this[string id]
            {
                get
                {
                    SplitButtonItem splitButtonItem = GetById(id);

                    if (splitButtonItem != null)
                        return splitButtonItem;

                    throw new ArgumentException("Invalid SplitButtonItem ID");
                }
            }

            public SplitButtonItem GetById(string id)
            {
                foreach (SplitButtonItem item in this.Items)
                    if (id == item.Id)
                        return item;

                return null;
            }

            /// <summary>
            /// A null Id gets a generated one, which in design mode also becomes the text.
            /// Duplicate ids are rejected only once the control is Created; before that, for
            /// example while designer code adds items, they are accepted. The control then shows
            /// the item, and the item is subscribed.
            /// </summary>
            protected override void InsertItem(int index, SplitButtonItem item)
            {
                if (item.Id == null)
                {
                    item.Id = GetUniqueId();

                    if (_splitButton.DesignMode)
                    {
                        item.Text = item.Id;
                    }
                }

                if (_splitButton.Created && IndexOf(item.Id) != -1)
                {
                    throw new ArgumentException("Id must be unique. A button with the same id already exist.");
                }

                base.InsertItem(index, item);
                _splitButton.InsertButton(index, item);

                item.PropertyChanged += item_PropertyChanged;
            }

            /// <summary>
            /// Runs for every property change of a listed item. Once the control is created, any
            /// other item with the same id causes a throw; otherwise the item's new values are
            /// pushed to the main button or menu entry that shows it.
            /// </summary>
            void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                SplitButtonItem item = (SplitButtonItem)sender;

                int index;

                if (_splitButton.Created)
                {
                    if (ItemWithIdExists(item))
                    {
                        throw new ArgumentException("Id must be unique. A button with the same id already exist.");
                    }

                    index = this.IndexOf(item);
                }
                else
                {
                    index = this.IndexOf(item);
                }

                if (index != -1)
                {
                    _splitButton.UpdateButton(index, item);
                }
            }

            /// <summary>
            /// Unsubscribes before removal, while this[index] still refers to the leaving item.
            /// </summary>
            protected override void RemoveItem(int index)
            {
                this[index].PropertyChanged -= item_PropertyChanged;
                base.RemoveItem(index);
                _splitButton.RemoveButton(index);
            }

            /// <summary>
            /// Moves the subscription from the old item to the new one around the replacement and
            /// refreshes that position in place, without relayout.
            /// </summary>
            protected override void SetItem(int index, SplitButtonItem item)
            {
                this[index].PropertyChanged -= item_PropertyChanged;
                base.SetItem(index, item);
                _splitButton.UpdateButton(index, item);
                item.PropertyChanged += item_PropertyChanged;
            }

            protected override void ClearItems()
            {
                base.ClearItems();
                _splitButton.ClearItems();
            }

            /// <summary>
            /// Compares references to skip the item itself, so only another object with the same id
            /// counts as a duplicate.
            /// </summary>
            private bool ItemWithIdExists(SplitButtonItem item)
            {
                foreach (SplitButtonItem _item in this.Items)
                    if (item != _item)
                        if (item.Id == _item.Id)
                            return true;

                return false;
            }

            /// <summary>
            /// Linear search using ordinal string equality; returns -1 when no item matches.
            /// </summary>
            public int IndexOf(string id)
            {
                for (int index = 0; index < Items.Count; index++)
                    if (id == Items[index].Id)
                        return index;

                return -1;
            }

            /// <summary>
            /// Keeps the first 11 characters, the "splitButton" prefix, and appends a growing
            /// counter until the id is free. Example: with splitButton1 and splitButton2 taken, the
            /// loop tries 2 and then returns splitButton3.
            /// </summary>
            private string GetUniqueId()
            {
                String id = "splitButton1";

                int index = 1;
                while (IndexOf(id) != -1)
                {
                    id = (id.Substring(0, 11)) + ++index;
                }

                return id;
            }
        }

        /// <summary>
        /// Each setter raises PropertyChanged with the property name only when the value changes.
        /// This lets the collection mirror edits and ends the write-back loop with the SplitButton.
        /// </summary>
        public class SplitButtonItem : INotifyPropertyChanged
        {
            #region Variables

            private string _text;
            private Image _image;
            private string _id;
            private bool _enabled;
            private string _toolTipText;

            #endregion

            #region Constructor

            /// <summary>
            /// New items start enabled with no id; the collection fills in the id on insert.
            /// </summary>
            public SplitButtonItem()
            {
                _enabled = true;
            }

            #endregion

            #region Properties

            public string Text
            {
                get
                {
                    return _text;
                }
                set
                {
                    if (_text != value)
                    {
                        _text = value;
                        OnPropertyChanged("Text");
                    }
                }
            }

            public Image Image
            {
                get
                {
                    return _image;
                }
                set
                {
                    if (_image != value)
                    {
                        _image = value;
                        OnPropertyChanged("Image");
                    }
                }
            }

            /// <summary>
            /// Rejects null and empty, so once set an id stays non-empty.
            /// </summary>
            public string Id
            {
                get
                {
                    return _id;
                }
                set
                {
                    if (String.IsNullOrEmpty(value))
                        throw new ArgumentException("Id must cannot be empty.");

                    if (_id != value)
                    {
                        _id = value;
                        OnPropertyChanged("Id");
                    }
                }
            }

            public bool Enabled
            {
                get
                {
                    return _enabled;
                }
                set
                {
                    if (_enabled != value)
                    {
                        _enabled = value;
                        OnPropertyChanged("Enabled");
                    }
                }
            }

            public string ToolTipText
            {
                get
                {
                    return _toolTipText;
                }
                set
                {
                    if (_toolTipText != value)
                    {
                        _toolTipText = value;
                        OnPropertyChanged("ToolTipText");
                    }
                }
            }

            protected void OnPropertyChanged(string name)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Returns a new instance on every call, so callers never share it.
            /// </summary>
            public static SplitButtonItem Default
            {
                get
                {
                    return new SplitButtonItem()
                    {
                        Id = "splitButton1",
                        Text = "splitButton1"
                    };
                }
            }

            #endregion
        }

        #endregion

        #region Semi-Globals

        /// <summary>
        /// Payload of Click; Id is the item's id at the moment the event was raised.
        /// </summary>
        public class ClickEventArgs : EventArgs
        {
            public readonly string Id;
            public readonly SplitButtonItem SplitButtonItem;

            public ClickEventArgs(string id, SplitButtonItem splitButtonItem)
            {
                Id = id;
                SplitButtonItem = splitButtonItem;
            }
        }

        /// <summary>
        /// Payload of SelectedChanged, carrying the item that has just moved to index 0.
        /// </summary>
        public class SelectedChangedEventArgs : EventArgs
        {
            public readonly string Id;
            public readonly SplitButtonItem SplitButtonItem;

            public SelectedChangedEventArgs(string id, SplitButtonItem splitButtonItem)
            {
                Id = id;
                SplitButtonItem = splitButtonItem;
            }
        }

        /// <summary>
        /// Draws the menu entries in the control's colours; the SplitButton setters assign its
        /// public fields directly.
        /// </summary>
        private class SplitButtonRenderer : ToolStripRenderer
        {
            public Color ForeColor;

            public Color ForeDisabledColor;

            public Color ForeDownColor;

            public Color ContextMenuStripBackColor;

            public Color BackHoverColor;

            public Color BackDownColor;

            /// <summary>
            /// Nothing in SplitButton assigns this, so disabled entries are filled with
            /// Color.Empty.
            /// </summary>
            public Color BackUpColor = Color.Empty;

            /// <summary>
            /// Text colour priority is disabled, then pressed, then normal. The text is placed
            /// after the image with the same 2 pixel gaps as the main button and centred in the
            /// item height.
            /// </summary>
            protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
            {
                if (!(String.IsNullOrEmpty(e.Text)))
                {
                    SizeF textSize = e.Graphics.MeasureString(e.Text, e.TextFont);

                    int textPosition = e.Item.Image != null ? 2 + e.Item.Image.Width + 2 : 2;

                    Color newForeColor = e.Item.Enabled ? e.Item.Pressed ? ForeDownColor : ForeColor : ForeDisabledColor;

                    e.Graphics.DrawString(e.Text, e.TextFont, new SolidBrush(newForeColor), textPosition, (e.Item.Height - textSize.Height) / 2);
                }
            }

            /// <summary>
            /// Background priority: disabled uses BackUpColor, pressed uses BackDownColor, hovered
            /// (Selected) uses BackHoverColor, otherwise the menu back colour; only the item's
            /// content rectangle is filled.
            /// </summary>
            protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
            {
                Color color;

                if (e.Item.Enabled)
                {
                    if (e.Item.Pressed)
                    {
                        color = BackDownColor;
                    }
                    else
                    {
                        color = e.Item.Selected ? BackHoverColor : ContextMenuStripBackColor;
                    }
                }
                else
                {
                    color = BackUpColor;
                }

                e.Graphics.FillRectangle(new SolidBrush(color), e.Item.ContentRectangle);
            }
        }

        #endregion
    }
}
