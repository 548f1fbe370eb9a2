/*
 * Draws an in-game list menu with native draw calls and edits its items from key presses, with
 * several menus grouped in a pool. MenuPool holds the menus, the current one and the IsActive flag
 * that says whether anything is shown; ProcessMenus draws only the current menu, through
 * Menu.Process, and only while IsActive is set. Each Menu's OnKeyDown acts only when that menu is
 * both Activated and the pool's current menu, so key events can be sent to every menu. Switching
 * menus goes through MenuPool.SwitchMenu, which deactivates all menus and reactivates one. That
 * resets activatedTick, so a menu ignores navigation keys until it has been processed ten times. A
 * menu needs AddMenu before use, since its Pool field is dereferenced in toggling, key handling
 * and going back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using GTA;
using GTA.Native;
using GTA.UI;
using GTA.Math;

namespace SuperwindV
{
    /// <summary>
    /// Chooses how an item is drawn and edited: Int and Float show a "&lt; value &gt;" field
    /// changed with Left/Right, Bool shows a tick when true and flips on Return, Submenu shows
    /// "&gt;" and runs its action on Return, and Default shows only the caption and runs its action
    /// on Return.
    /// </summary>
    public enum UIItemMode
    {
        Default,
        Int,
        Float,
        Bool,
        Submenu
    }

    public class MenuItem
    {
        public bool IsOutline = false;
        public string Caption { get; set; }
        public Action OnSelect { get; set; }
        /// <summary>
        /// Font id passed to SET_TEXT_FONT for both the caption and the value text of this item.
        /// </summary>
        public int Font = 0;


        public int Int = 0;
        public float Float = 0;
        public string String;
        public bool Bool = false;
        public UIItemMode Mode;
        public Menu Submenu;
        /// <summary>
        /// Read only when isIntEnum is set: Int is used as an index into this array, and values
        /// outside 0 to Length-1 fall back to showing the number.
        /// </summary>
        public string[] IntToEnumNames;

        /// <summary>
        /// Amount added or subtracted per Right/Left press in Float mode; Float is not clamped, so
        /// minValue and maxValue do not limit it.
        /// </summary>
        public float scrollStrength = 0.1f;

        public bool isIntEnum = false;

        /// <summary>
        /// Raised after a key press changes Bool, Int or Float, with the item as sender; the field
        /// is not set before the change is reported.
        /// </summary>
        public EventHandler OnValueChanged;

        /// <summary>
        /// Inclusive range for Int mode only, compared as floats; stepping past one end wraps to
        /// the other, e.g. with 0 and 3, Right at 3 gives 0 and Left at 0 gives 3.
        /// </summary>
        public float minValue = float.MinValue;
        public float maxValue = float.MaxValue;

        /// <summary>
        /// Extra horizontal shift applied only to the value text of an enum-named Int item.
        /// </summary>
        public float offsetX = 0f;

        private int linkedint;
        private float linkedfloat;
        private bool linkedbool;
        private string linkedstring;

        public MenuItem(string text, Action onSelect, UIItemMode mode = UIItemMode.Default, int font = 0, bool outline = false)
        {
            this.Caption = text;
            this.OnSelect = onSelect;
            this.Font = font;
            this.IsOutline = outline;
            this.Mode = mode;
        }

        /// <summary>
        /// Does nothing when no handler is attached; passes EventArgs.Empty.
        /// </summary>
        public void RaiseValueChanged()
        {
            if (OnValueChanged != null) OnValueChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// One screen of items: Process draws the title, description, item rows and a footer each call,
    /// and OnKeyDown moves SelectedIndex or edits the selected item. All positions are normalised
    /// screen coordinates shifted by offset; DRAW_RECT takes the rectangle's centre, while text is
    /// drawn from y about 0.015 above its row's centre.
    /// </summary>
    public class Menu
    {
        public List<MenuItem> Items { get; set; } = new List<MenuItem>();
        /// <summary>
        /// Index-aligned with Items and filled only by AddItem; Return runs the entry at
        /// SelectedIndex, so items must be added through AddItem for the two lists to line up.
        /// </summary>
        private List<Action> Actions { get; set; } = new List<Action>();

        /// <summary>
        /// Back-reference set by MenuPool.AddMenu; it stays null until then.
        /// </summary>
        public MenuPool Pool;

        public int SelectedIndex { get; set; } = 0;
        public string MenuTitle { get; set; } = "Title";
        public bool TitleOutline = false;
        public string Description = "Description";

        public int TitleFont = (int)GTA.UI.Font.HouseScript;

        /// <summary>
        /// Colours are four-element RGBA arrays read by index 0 to 3; the Set methods below replace
        /// them from IntColor values.
        /// </summary>
        private int[] TextSelectedColor = new int[] { 20, 20, 20, 255 };
        private int[] TextNotSelectedColor = new int[] { 255, 255, 255, 255 };
        private int[] SelectionColor = new int[] { 255, 255, 255, 255 };
        private int[] DefaultItemColor = new int[] { 0, 0, 0, 150 };
        private int[] MenuColor = new int[] { 255, 255, 255, 255 };
        private int[] MenuDescriptionColor = new int[] { 255, 255, 255, 255 };
        private int[] MenuTitleColor = new int[] { 255, 255, 255, 255 };

        public Keys ToggleKey = Keys.F7;
        public bool Activated = true;

        public IntColor GradientColor1 = new int[] { 0, 0, 0, 255 };
        public IntColor GradientColor2 = new int[] { 255, 255, 255, 255 };

        public bool isGradient = false;
        /// <summary>
        /// Number of vertical slices the gradient title box is cut into; more slices give a
        /// smoother blend at the cost of one DRAW_RECT each per frame.
        /// </summary>
        public int GradientSteps = 150;

        public float TitleYOffset = 0.0f;
        public float TitleScale = 1f;

        /// <summary>
        /// Added to every x and y position in Process, moving the whole menu.
        /// </summary>
        public Vector2 offset = new Vector2(0.0f, 0.0f);
        /// <summary>
        /// Applied only to the gradient title box; the other rectangles and all text ignore it.
        /// </summary>
        public Vector2 scale = new Vector2(1.0f, 1.0f);

        public Menu ParentMenu;

        /// <summary>
        /// Captures OnSelect at this moment, so assigning item.OnSelect later does not change what
        /// Return invokes.
        /// </summary>
        public void AddItem(MenuItem item)
        {
            Items.Add(item);
            Actions.Add(item.OnSelect);
        }

        public void SetMenuTitleColor(IntColor color)
        {
            MenuTitleColor = new int[] { color.R, color.G, color.B, color.A };
        }
        public void SetMenuDescriptionColor(IntColor color)
        {
            MenuDescriptionColor = new int[] { color.R, color.G, color.B, color.A };
        }
        public void SetMenuColor(IntColor color)
        {
            MenuColor = new int[] { color.R, color.G, color.B, color.A };
        }
        public void SetDefaultItemColor(IntColor color)
        {
            DefaultItemColor = new int[] { color.R, color.G, color.B, color.A };
        }
        public void SetSelectionColor(IntColor color)
        {
            SelectionColor = new int[] { color.R, color.G, color.B, color.A };
        }
        public void SetTextSelectedColor(IntColor color)
        {
            TextSelectedColor = new int[] { color.R, color.G, color.B, color.A };
        }
        public void SetTextNotSelectedColor(IntColor color)
        {
            TextNotSelectedColor = new int[] { color.R, color.G, color.B, color.A };
        }

        /// <summary>
        /// For the main menu this flips the pool's visibility; for any other menu it flips its own
        /// Activated flag. SwitchMenu keeps IsActive as it found it, so the IsActive change made
        /// here is what actually shows or hides the pool.
        /// </summary>
        public void ToggleVisible()
        {
            Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);

            if (this == Pool.Main)
            {
                Pool.IsActive = !Pool.IsActive;
                // When closing, null is not in Menus, so SwitchMenu leaves the current menu and
                // the Activated flags untouched.
                Pool.SwitchMenu(Pool.IsActive ? this : null);
            }
            else
            {
                ToggleMenuActivation();
                activatedTick = 0;
            }
        }

        /// <summary>
        /// Reached from OnKeyDown only while Activated is true, so there it always takes the else
        /// branch: it hides the pool and makes Main current again, leaving Main Activated but not
        /// shown.
        /// </summary>
        private void ToggleMenuActivation()
        {
            Activated = !Activated;

            if (Activated)
            {
                Pool.SwitchMenu(this);
            }
            else
            {
                Pool.IsActive = false;
                activatedTick = 0;
                Pool.SwitchMenu(Pool.Main);
            }
        }

        /// <summary>
        /// Makes this menu current without changing whether the pool is shown.
        /// </summary>
        public void SwitchCurrentToThis()
        {
            Pool.SwitchMenu(this);
        }

        /// <summary>
        /// Input delay counter: 0 means just (re)activated, 1 to 9 counts Process calls, and -1
        /// means navigation keys are accepted. Process steps it from 0 to 10 and then parks it at
        /// -1, so keys work from the tenth call on.
        /// </summary>
        int activatedTick = 0;

        public void Process()
        {
            
            // An inactive menu draws nothing and restarts its delay for the next activation.
            if (!Activated)
            {
                activatedTick = 0;
                return;
            }
            if (activatedTick >= 0)
                activatedTick++;
            if (activatedTick >= 10)
                activatedTick = -1;
            // Disable control 27 while the menu is visible

            Function.Call(Hash.DISABLE_CONTROL_ACTION, 0, 27, true);

            // Draw the menu

            float titleTextScale = TitleScale * 1.75f;

            // The gradient path adds a black shadow copy of the title drawn 0.002 right and lower
            // before the coloured title.
            if (isGradient)
            {
                // Menu title box

                DrawGradientBox((0.11f + offset.X + 0.01f) * scale.X, (0.07f + offset.Y) * scale.Y, 0.25f * scale.X, 0.1f * scale.Y,
                       GradientColor1, GradientColor2);

                // Menu title shadow
                DrawText(MenuTitle, 0.11199999f + offset.X + 0.01f, 0.022f + TitleYOffset + offset.Y, titleTextScale, titleTextScale, 0, 0, 0, 255, true, TitleFont, TitleOutline);

                // Menu title
                DrawText(MenuTitle, 0.11f + offset.X + 0.01f, 0.02f + TitleYOffset + offset.Y, titleTextScale, titleTextScale, MenuTitleColor[0], MenuTitleColor[1], MenuTitleColor[2], MenuTitleColor[3], true, TitleFont, TitleOutline);
            }
            else
            {
                // Menu title box
                DrawRect(0.11f + offset.X + 0.01f, 0.07f + offset.Y, 0.25f, 0.1f,
                    MenuColor[0], MenuColor[1], MenuColor[2], MenuColor[3]);

                // Menu title
                DrawText(MenuTitle, 0.11f + offset.X + 0.01f, 0.02f + TitleYOffset + offset.Y, titleTextScale, titleTextScale, MenuTitleColor[0], MenuTitleColor[1], MenuTitleColor[2], MenuTitleColor[3], true, TitleFont, TitleOutline);
            }

            // Menu description box
            DrawRect(0.11f + offset.X + 0.01f, 0.14f + offset.Y, 0.25f, 0.04f,
                     0, 0, 0, 255);

            // Menu description
            DrawText(Description, 0.11f + offset.X + 0.01f, 0.125f + offset.Y, 0.4f, 0.4f,
                     MenuDescriptionColor[0], MenuDescriptionColor[1], MenuDescriptionColor[2], MenuDescriptionColor[3], true, 0);

            // Rows are 0.04 tall and stacked from a centre y of 0.18, so row i is centred at 0.18
            // + 0.04 * i; e.g. row 2 is centred at 0.26 with its text at 0.245.
            for (int i = 0; i < Items.Count; i++)
            {
                MenuItem item = Items[i];
                bool isSelected = (i == SelectedIndex);

                // Selection color
                int[] SelColor = isSelected ? SelectionColor : DefaultItemColor;

                // Text color
                int[] TextColor = isSelected ? TextSelectedColor : TextNotSelectedColor;

                // Item box
                DrawRect(0.11f + offset.X + 0.01f, 0.18f + 0.04f * i + offset.Y, 0.25f, 0.04f,
                         SelColor[0], SelColor[1], SelColor[2], SelColor[3]);

                // Item text
                DrawText(item.Caption, 0.005f + offset.X + 0.01f, 0.165f + 0.04f * i + offset.Y, 0.4f, 0.4f,
                         TextColor[0], TextColor[1], TextColor[2], TextColor[3], false, Items[i].Font, Items[i].IsOutline);

                if (item.Mode == UIItemMode.Default)
                {

                }
                else if (item.Mode == UIItemMode.Int)
                {
                    // The value is moved left by 0.005 per character, so wider numbers still end
                    // near the same place; e.g. 5 starts at 0.195 and 100 at 0.185 (before
                    // offsets).
                    if(!item.isIntEnum)
                        DrawText("< " + item.Int.ToString() + " >", 0.2f - (item.Int.ToString().Length * 0.005f) + offset.X + 0.01f, 0.165f + 0.04f * i + offset.Y, 0.4f, 0.4f,
                             TextColor[0], TextColor[1], TextColor[2], TextColor[3], false, Items[i].Font, Items[i].IsOutline);
                    else
                    {
                        // The shift here still uses the digit count of Int, not the length of the
                        // name, plus the item's offsetX.
                        if (item.IntToEnumNames.Length > item.Int && item.Int > -1)
                        {
                            DrawText("< " + item.IntToEnumNames[item.Int] + " >", 0.2f - (item.Int.ToString().Length * 0.005f) + item.offsetX + offset.X + 0.01f, 0.165f + 0.04f * i + offset.Y, 0.4f, 0.4f,
                                 TextColor[0], TextColor[1], TextColor[2], TextColor[3], false, Items[i].Font, Items[i].IsOutline);
                        }
                        else
                        {
                            DrawText("< " + item.Int.ToString() + " >", 0.2f - (item.Int.ToString().Length * 0.005f) + offset.X + 0.01f, 0.165f + 0.04f * i + offset.Y, 0.4f, 0.4f,
                            TextColor[0], TextColor[1], TextColor[2], TextColor[3], false, Items[i].Font, Items[i].IsOutline);
                        }

                        
                    }
                }
                else if (item.Mode == UIItemMode.Float)
                {
                    // Values of magnitude 1 or more use "#.##", smaller ones "0.##" so they keep a
                    // leading zero, e.g. 0.25 shows "0.25" and 0 shows "0"; commas from the
                    // culture's decimal separator are turned into dots.
                    if(item.Float >= 1.0f || item.Float <= -1.0f)
                        DrawText("< " + item.Float.ToString("#.##").Replace(",", ".") + " >", 0.2f - (item.Float.ToString("#.##").Replace(",", ".").Length * 0.005f) + offset.X + 0.01f, 0.165f + 0.04f * i + offset.Y, 0.4f, 0.4f,
                             TextColor[0], TextColor[1], TextColor[2], TextColor[3], false, Items[i].Font, Items[i].IsOutline);
                    else
                        DrawText("< " + item.Float.ToString("0.##").Replace(",", ".") + " >", 0.2f - (item.Float.ToString("0.##").Replace(",", ".").Length * 0.005f) + offset.X + 0.01f, 0.165f + 0.04f * i + offset.Y, 0.4f, 0.4f,
                         TextColor[0], TextColor[1], TextColor[2], TextColor[3], false, Items[i].Font, Items[i].IsOutline);
                }
                else if (item.Mode == UIItemMode.Bool)
                {
                    // Tick
                    if(item.Bool)
                        DrawMenuOptionTexture("commonmenu", "shop_tick_icon", 0.22f + offset.X + 0.01f, 0.18f + 0.04f * i + offset.Y, 0.025f, 0.05f,
                             TextColor[0], TextColor[1], TextColor[2]);
                } 
                else if (item.Mode == UIItemMode.Submenu)
                {
                    // Submenu items only show this marker; opening the submenu is left to the
                    // item's OnSelect action.
                    DrawText(">", 0.22f + offset.X + 0.01f, 0.155f + 0.04f * i + offset.Y, 0.45f, 0.6f,
                             TextColor[0], TextColor[1], TextColor[2], TextColor[3], false, Items[i].Font, Items[i].IsOutline);
                }
            }

            // Bottom

            // Item box
            DrawRect(0.11f + offset.X + 0.01f, 0.18f + 0.04f * Items.Count + offset.Y, 0.25f, 0.04f, 0, 0, 0, 255);

            // Item text
            DrawText((SelectedIndex + 1).ToString() + "/" + Items.Count.ToString(), 0.11f + offset.X + 0.01f, 0.165f + 0.04f * Items.Count + offset.Y, 0.4f, 0.4f,
                     255, 255, 255, 255, true, (int)GTA.UI.Font.ChaletComprimeCologne);
        }

        /// <summary>
        /// Requests the texture dictionary and waits a frame at a time until it is loaded; once
        /// loaded, the loop ends on its first check. The sprite is tinted with the given RGB at
        /// full alpha.
        /// </summary>
        private void DrawMenuOptionTexture(string textureDict, string textureName, float x, float y, float width, float height, int r, int g, int b)
        {
            Function.Call(Hash.REQUEST_STREAMED_TEXTURE_DICT, textureDict, true);

            while (!Function.Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, textureDict))
            {
                Script.Wait(0);
            }

            Function.Call(Hash.DRAW_SPRITE, textureDict, textureName, x, y, width, height, 0f, r, g, b, 255);
        }

        /// <summary>
        /// Builds a horizontal gradient from GradientSteps side-by-side rectangles, with x and y as
        /// the centre of the whole box.
        /// </summary>
        private void DrawGradientBox(float x, float y, float width, float height, IntColor startColor, IntColor endColor)
        {
            int steps = GradientSteps;
            float stepWidth = width / steps;

            for (int i = 0; i < steps; i++)
            {
                // Runs from 0 at the first slice to 1 at the last, so the left edge is exactly
                // startColor and the right edge exactly endColor; each channel is blended
                // linearly.
                float ratio = (float)i / (steps - 1);
                int r = (int)(startColor.R * (1 - ratio) + endColor.R * ratio);
                int g = (int)(startColor.G * (1 - ratio) + endColor.G * ratio);
                int b = (int)(startColor.B * (1 - ratio) + endColor.B * ratio);
                int a = (int)(startColor.A * (1 - ratio) + endColor.A * ratio);

                // Centre of slice i: e.g. with width 0.25 and 150 steps each slice is about
                // 0.00167 wide, and slice 0 is centred at x - 0.125 + 0.00083.
                DrawRect(x - width / 2 + stepWidth / 2 + i * stepWidth, y, stepWidth, height, r, g, b, a);
            }
        }

        /// <summary>
        /// With a parent the pool stays visible, since SwitchMenu keeps IsActive; from a menu
        /// without a parent it returns to Main and hides the pool.
        /// </summary>
        public void GoBack()
        {
            if (ParentMenu != null)
            {
                Pool.SwitchMenu(ParentMenu);
            }
            else
            {
                Pool.SwitchMenu(Pool.Main);
                Pool.IsActive = false;
            }
        }

        public void AddParentMenu(Menu parent)
        {
            ParentMenu = parent;
        }

        /// <summary>
        /// The next two guards together let only a menu that is Activated and current handle keys.
        /// </summary>
        public void OnKeyDown(KeyEventArgs e)
        {
            if (Pool.CurrentMenu != this
                && Activated)
                return;

            if (!Activated)
                return;

            // Checked before the visibility and delay guards so the toggle key still works while
            // hidden; opening resets the delay through SwitchMenu, so the same press does not also
            // navigate.
            if (e.KeyCode == ToggleKey)
            {
                ToggleVisible();
            }

            if (!Pool.IsActive)
                return;

            if (activatedTick != -1)
                return;

            if (e.KeyCode == Keys.Up)
            {
                // Up and Down wrap around, e.g. with 5 items Up from 0 selects 4 and Down from 4
                // selects 0.
                SelectedIndex = SelectedIndex > 0 ? SelectedIndex - 1 : Items.Count - 1;
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
            }
            else if (e.KeyCode == Keys.Down)
            {
                SelectedIndex = SelectedIndex < Items.Count - 1 ? SelectedIndex + 1 : 0;
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
            }
            else if (e.KeyCode == Keys.Return)
            {
                // Int and Float items ignore Return.
                if (Items[SelectedIndex].Mode == UIItemMode.Default || Items[SelectedIndex].Mode == UIItemMode.Submenu)
                {
                    Actions[SelectedIndex]?.Invoke();
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
                } 
                else if (Items[SelectedIndex].Mode == UIItemMode.Bool)
                {
                    Items[SelectedIndex].Bool = !Items[SelectedIndex].Bool;
                    Items[SelectedIndex].RaiseValueChanged();
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
                }
            }
            else if (e.KeyCode == Keys.Right)
            {
                if (Items[SelectedIndex].Mode == UIItemMode.Int)
                {
                    // Compared as floats against maxValue; the wrap casts minValue to int.
                    if (Items[SelectedIndex].Int < Items[SelectedIndex].maxValue)
                    {
                        Items[SelectedIndex].Int++;
                    }
                    else
                    {
                        Items[SelectedIndex].Int = (int)Items[SelectedIndex].minValue;
                    }

                    Items[SelectedIndex].RaiseValueChanged();
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);

                }
                if (Items[SelectedIndex].Mode == UIItemMode.Float)
                {
                    // Float adds scrollStrength each press.
                    Items[SelectedIndex].Float += Items[SelectedIndex].scrollStrength;
                    Items[SelectedIndex].RaiseValueChanged();
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
                }
            }
            else if (e.KeyCode == Keys.Left)
            {
                if (Items[SelectedIndex].Mode == UIItemMode.Int)
                {
                    if (Items[SelectedIndex].Int > Items[SelectedIndex].minValue)
                    {
                        Items[SelectedIndex].Int--;
                    }
                    else
                    {
                        Items[SelectedIndex].Int = (int)Items[SelectedIndex].maxValue;
                    }

                    Items[SelectedIndex].RaiseValueChanged();
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);

                }
                if (Items[SelectedIndex].Mode == UIItemMode.Float)
                {
                    Items[SelectedIndex].Float -= Items[SelectedIndex].scrollStrength;
                    Items[SelectedIndex].RaiseValueChanged();
                    Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
                }
            }
            else if (e.KeyCode == Keys.Back)
            {
                // GoBack goes through SwitchMenu, so the menu switched to starts its own input
                // delay again.
                GoBack();
                Function.Call(Hash.PLAY_SOUND_FRONTEND, -1, "NAV_UP_DOWN", "HUD_FRONTEND_DEFAULT_SOUNDSET", true);
            }
        }

        private void DrawRect(float x, float y, float width, float height, int r, int g, int b, int a)
        {
            Function.Call(Hash.DRAW_RECT, x, y, width, height, r, g, b, a);
        }

        /// <summary>
        /// Scale, colour, centring, outline and font are set before the text command that uses
        /// them. With centered set the text is centred on x, otherwise x is its left edge. "STRING"
        /// with a player-name substring shows the text as given.
        /// </summary>
        private void DrawText(string text, float x, float y, float scaleX, float scaleY, int r, int g, int b, int a, bool centered, int font, bool outline = false)
        {
            Function.Call(Hash.SET_TEXT_SCALE, scaleX, scaleY);
            Function.Call(Hash.SET_TEXT_COLOUR, r, g, b, a);
            Function.Call(Hash.SET_TEXT_CENTRE, centered);
            if (outline) Function.Call(Hash.SET_TEXT_OUTLINE);
            Function.Call(Hash.SET_TEXT_FONT, font);
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y);
        }

        /// <summary>
        /// Called for every menu by MenuPool.DeactivateMenus; resetting the counter makes the next
        /// activation wait again.
        /// </summary>
        public void Deactivate()
        {
            Activated = false;
            activatedTick = 0;
        }
    }

    /// <summary>
    /// Owns the menus, the current one and the shared IsActive flag. Main is the fallback and the
    /// menu whose toggle shows or hides the pool.
    /// </summary>
    public class MenuPool
    {
        public Menu CurrentMenu { get; private set; }

        public Menu Main { get; set; }

        public List<Menu> Menus { get; set; } = new List<Menu>();

        public bool IsActive { get; set; } = false;

        /// <summary>
        /// Sets the back-reference each Menu needs; SwitchMenu accepts only menus added here.
        /// </summary>
        public void AddMenu(Menu menu)
        {
            menu.Pool = this;
            Menus.Add(menu);
        }
        /// <summary>
        /// Deactivates all menus, activates the target and makes it current, but only for a menu in
        /// Menus; anything else, including null, changes nothing.
        /// </summary>
        public void SwitchMenu(Menu menu)
        {
            bool prevState = IsActive; // Store the current state

            if (Menus.Contains(menu))
            {
                DeactivateMenus();
                menu.Activated = true;
                CurrentMenu = menu;
                IsActive = true; // Set it active when switching menus
            }

            // DeactivateMenus clears IsActive, so the saved value is put back; switching menus
            // never shows or hides the pool by itself.
            IsActive = prevState; // Revert the state after switching menus
        }

        /// <summary>
        /// Falls back to Main when nothing is current yet; the current menu is kept Activated
        /// whether or not it is drawn, so it still receives keys while hidden.
        /// </summary>
        public void ProcessMenus()
        {
            if (CurrentMenu == null)
            {
                CurrentMenu = Main;
            }

            if (IsActive && CurrentMenu != null)
            {
                CurrentMenu.Activated = true;
                CurrentMenu.Process();
            }
            else
            {
                CurrentMenu.Activated = true;
            }
        }

        /// <summary>
        /// Resets every menu's Activated flag and input delay and clears IsActive.
        /// </summary>
        private void DeactivateMenus()
        {
            foreach (Menu menu in Menus)
            {
                menu.Deactivate();
            }
            IsActive = false; // Deactivate the pool when deactivating menus
        }
    }
}
