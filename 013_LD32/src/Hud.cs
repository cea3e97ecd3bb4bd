/*
 * Draws the in-game overlay for a puzzle level as a Scene. It shows the undo count at the top
 * left, the reset hint at the bottom centre with the level title above it, and a key indicator and
 * help button at the top right. It can also show a centred congratulations message or an
 * exit-to-title Yes/No prompt, plus an optional diagram of icons. The owner sets the public
 * properties and routes input through ExitToTitleMove and ConfirmExit. Start must run before
 * Render, because Render indexes the texture lists and colour sets that Start fills.
 */
using System;
using System.Collections.Generic;
using Brivizo.Localization;
using Brivizo;

namespace LD32
{
    public class Hud : Scene
    {
        /// <summary>
        /// Attributes mark the static strings as text that can be swapped at runtime, which is why
        /// Render reads these fields each frame rather than caching them.
        /// </summary>
        [Localizable(false, "Shown after beating a level.")]
        public static string DefaultCongrats = "Congratulations! Press any key to continue.";
        [Localizable(false, "Shown after beating a level (gamepad)")]
        public static string GamepadCongrats = "Congratulations! Press any button to continue.";
        [Localizable(false, null)]
        public static string QuitToTitleText = "Really exit to title?";
        /// <summary>
        /// Static, so the diagram's open or closed state is shared by every Hud instance and
        /// survives a change of scene.
        /// </summary>
        public static bool ShowDiagram { get; set; }

        [Localizable(false, "On-screen text showing the R button resets the level")]
        public static string ResetText = "Reset";
        [Localizable(false, "On-screen text showing the U button is undo, and number of undoes.")]
        public static string UndoFormat = "Undo x{0}";

        public int FloorNumber { get; set; }
        public int MapNumber { get; set; }
        public bool PressAnyKey { get; set; }
        public bool HasKey { get; set; }
        public bool HideHelp { get; set; }
        public string Name { get; set; }   

        /// <summary>
        /// Grid cells, as column and row from 0 to 3, whose diagram icons may be drawn. Null means
        /// all sixteen cells (defaultVisibleIcons), while an empty list hides the help button and
        /// diagram entirely.
        /// </summary>
        public List<Point> VisibleIcons { get; set; }
        bool _exitToTitle;
        public bool ExitToTitle 
        {
            get { return _exitToTitle; }
            // Each time the prompt is shown or hidden, the selection goes back to index 0, which
            // is "No", so a leftover "Yes" can never be confirmed by accident.
            set { _exitToTitle = value; exitIndex = 0; }
        }
        [Localizable(false, null)]
        public static string YesText = "Yes";
        [Localizable(false, null)]
        public static string NoText = "No";
        /// <summary>
        /// Selected prompt option: 0 is "No" and 1 is "Yes".
        /// </summary>
        int exitIndex;
        /// <summary>
        /// Any direction toggles between the two options, but only on the initial press
        /// (PressType.Down), so a held key does not flicker the selection.
        /// </summary>
        public void ExitToTitleMove(Direction direction, PressType type, TimeSpan time)
        {
            if (type != PressType.Down)
                return;
            if (exitIndex == 0)
                exitIndex = 1;
            else
                exitIndex = 0;
        }
        /// <summary>
        /// True only when the prompt is actually on screen, meaning the congratulations message is
        /// not covering it, and "Yes" is selected.
        /// </summary>
        public bool ConfirmExit()
        {
            return (!PressAnyKey && ExitToTitle && exitIndex == 1);
        }

        public Func<int> GetUndoCount { get; set; }
        /// <summary>
        /// The owner supplies the count through a delegate. With none set, the HUD shows 0 undoes.
        /// </summary>
        public int UndoCount { get { return GetUndoCount == null ? 0 : GetUndoCount(); } }

        string congrats;
        /// <summary>
        /// An explicit value wins. Setting it back to null restores the automatic choice, which
        /// picks the keyboard wording when the engine's input category is Typing and the gamepad
        /// wording otherwise.
        /// </summary>
        public string Congrats 
        {
            get 
            {
                if (congrats != null)
                    return congrats;
                if (Engine.InputCategory == InputCategory.Typing)
                    return DefaultCongrats;
                return GamepadCongrats;
            }
            set { congrats = value; }
        }

        Texture diagram;
        List<SubTexture> helpTextures;
        List<SubTexture> helpIcons;
        List<SubTexture> keyTextures;

        static readonly List<Point> defaultVisibleIcons = new List<Point>
        {
            new Point(0, 0),
            new Point(1, 0),
            new Point(2, 0),
            new Point(3, 0),
            new Point(0, 1),
            new Point(1, 1),
            new Point(2, 1),
            new Point(3, 1),
            new Point(0, 2),
            new Point(1, 2),
            new Point(2, 2),
            new Point(3, 2),
            new Point(0, 3),
            new Point(1, 3),
            new Point(2, 3),
            new Point(3, 3),
        };

        /// <summary>
        /// Base font size in pixels at a 720-pixel-high backbuffer. Render scales it up for taller
        /// screens.
        /// </summary>
        const int size = 25;

        HdrColors textColors;
        HdrColors brightColors;

        public Hud(Game game, int scale = 1)
            : base(game, scale)
        {
        }

        public override void Start(TimeSpan time)
        {
            base.Start(time);
            diagram = Content.LoadTexture("diagram.png", wrap: true);
            // The three diagram icons are 32x32 cells taken side by side from one sheet.
            helpIcons = new List<SubTexture> 
            {
                new SubTexture(Content.LoadTexture("diagram_icons.png", wrap: true), new Rectangle(0, 0, 32, 32)),
                new SubTexture(Content.LoadTexture("diagram_icons.png", wrap: true), new Rectangle(32, 0, 32, 32)),
                new SubTexture(Content.LoadTexture("diagram_icons.png", wrap: true), new Rectangle(64, 0, 32, 32)),
            };
            // The help button and the key indicator are each two 56x56 frames, off and on. Render
            // picks frame 1 when ShowDiagram or HasKey is true.
            helpTextures = new List<SubTexture>
            {
                new SubTexture(Content.LoadTexture("diagram_button.png", wrap: true), new Rectangle(0, 0, 56, 56)),
                new SubTexture(Content.LoadTexture("diagram_button.png", wrap: true), new Rectangle(56, 0, 56, 56)),
            };
            keyTextures = new List<SubTexture>
            {
                new SubTexture(Content.LoadTexture("key_hud.png", wrap: true), new Rectangle(0, 0, 56, 56)),
                new SubTexture(Content.LoadTexture("key_hud.png", wrap: true), new Rectangle(56, 0, 56, 56)),
            };

            // Render uses entries 0 and 1 as the text fill colours and entries 2 and 3 as the
            // shadow colours. brightColors marks the selected prompt option.
            textColors = new HdrColors(
                new HdrColor(224, 224, 128, 255),
                new HdrColor(160, 224, 224, 255),
                new HdrColor(32, 32, 96, 255),
                new HdrColor(32, 32, 96, 255)
            );
            brightColors = new HdrColors(
                new HdrColor(224, 224, 224, 255),
                new HdrColor(224, 224, 128, 255),
                new HdrColor(76, 112, 166, 255),
                new HdrColor(76, 112, 166, 255)
            );
        }
        public override void Render(SpriteBatch batch, TimeSpan time)
        {
            base.Render(batch, time);
            int width = GraphicsDevice.BackbufferWidth;
            int height = GraphicsDevice.BackbufferHeight;
            // Text scales with screen height but never shrinks: at 1080 lines the multiplier is
            // 1.5 and the font size is 37.5, while 720 lines or fewer keep 25.
            double multiplier = Math.Max(1, GraphicsDevice.BackbufferHeight / 720.0);
            double fontSize = size * multiplier;

            Vector2 pos = default(Vector2);
            string resetText = ResetText;
            string undoText = string.Format(UndoFormat, UndoCount.ToStringInvariant());
            double keySize;
            FontMetrics metrics = Font.Font.GetFontMetrics(fontSize);
            // Key glyphs are drawn at 1.55 times the font's line height so they stand a little
            // taller than the text beside them.
            keySize = metrics.Height * 1.55;
            Vector2 resetSize = Font.Measure(ResetText, fontSize);
            Vector2 undoSize = Font.Measure(string.Format(UndoFormat, UndoCount.ToStringInvariant()), fontSize);
            Vector2 textSize = undoSize;
            Texture keyTexture = this.Game.Input.GetTextureForBind(Content, BindType.Undo);
            if (keyTexture != null)
                textSize = new Vector2(textSize.X + keySize * 1.2, textSize.Y);
            // The undo line's baseline sits 24 pixels from the top-left corner, plus the ascent,
            // so the tops of the glyphs start near y = 24.
            pos = new Vector2(24, 24 + Font.Font.GetFontMetrics(fontSize).Ascent);
            if (keyTexture != null)
            {
                // The glyph gets its own short batch that closes straight away, so it is submitted
                // before the text drawn after it.
                batch.Begin(BatchSortMode.Deferred, TextureFilter.Linear, TextureWrap.Clamp);
                batch.DrawCentered(keyTexture, pos, metrics, keySize);
                batch.End();
                // Moves the text start past the glyph: its width once scaled to keySize height,
                // plus 20% spacing.
                pos = new Vector2(pos.X + keySize / keyTexture.Height * keyTexture.Width * 1.2, pos.Y);
            }
            Font.Draw(undoText, fontSize, new Vector2(pos.X, pos.Y).Floor(), textColors[0], textColors[1], drawShadow: true, shadowColor0: textColors[2], shadowColor1: textColors[3], homogenize: true);
            
            textSize = resetSize;
            Texture resetTexture = this.Game.Input.GetTextureForBind(Content, BindType.Reset);
            if (resetTexture != null)
                textSize = new Vector2(textSize.X + keySize * 1.2, textSize.Y);
            // The reset hint is centred using its text width plus keySize * 1.2 when a glyph is
            // present, and sits 12 pixels above the bottom edge.
            pos = new Vector2((width - textSize.X) / 2.0, height - textSize.Y - 12);
            if (resetTexture != null)
            {
                batch.Begin(BatchSortMode.Deferred, TextureFilter.Linear, TextureWrap.Clamp);
                batch.DrawCentered(resetTexture, pos, metrics, keySize);
                batch.End();
                pos = new Vector2(pos.X + keySize / resetTexture.Height * resetTexture.Width * 1.2, pos.Y);
            }
            Font.Draw(resetText, fontSize, new Vector2(pos.X, pos.Y).Floor(), textColors[0], textColors[1], drawShadow: true, shadowColor0: textColors[2], shadowColor1: textColors[3], homogenize: true);
            // The title reads "floor-map - name" when both numbers are non-negative, or just the
            // name otherwise. Nothing is drawn when Name is null.
            string name = null;
            if (FloorNumber >= 0 && MapNumber >= 0)
            {
                name = FloorNumber + "-" + MapNumber + " - ";
            }
            string name2 = null;
            if (Name != null)
            {
                name2 = name != null ? name + Name : Name;
                Vector2 nameSize = Font.Measure(name2, fontSize);
                // Uses pos.Y from the reset hint, so the title sits one line and 10% above it.
                // This step must stay after the reset drawing.
                Font.Draw(name2, fontSize, new Vector2((width - nameSize.X) / 2.0, pos.Y - nameSize.Y * 1.1).Floor(), textColors[0], textColors[1], drawShadow: true, shadowColor0: textColors[2], shadowColor1: textColors[3], homogenize: true);
            }
            // The congratulations message takes priority over the exit prompt. Both are centred
            // and raised 32 pixels.
            if (PressAnyKey)
            {
                string congrats = Congrats;
                Vector2 congratsSize = Font.Measure(congrats, fontSize);
                Font.Draw(congrats, fontSize, new Vector2((width - congratsSize.X) / 2.0, (height - congratsSize.Y) / 2.0 - 32).Floor(), textColors[0], textColors[1], drawShadow: true, shadowColor0: textColors[2], shadowColor1: textColors[3], homogenize: true);
            }
            else if (ExitToTitle)
            {
                string text = QuitToTitleText;
                string noText = NoText;
                string yesText = YesText;
                Vector2 textSize2 = Font.Measure(text, fontSize);
                Vector2 noTextSize = Font.Measure(noText, fontSize);
                Vector2 yesTextSize = Font.Measure(yesText, fontSize);
                HdrColors colors = default(HdrColors);
                double x = (width - textSize2.X) / 2.0;
                // The prompt sits one line above where the congratulations message would go, and
                // the options are drawn on the line below it.
                double y = (height - textSize2.Y) / 2.0 - 32 - textSize2.Y;
                Font.Draw(text, fontSize, new Vector2(x, y - 5 * multiplier).Floor(), textColors[0], textColors[1], drawShadow: true, shadowColor0: textColors[2], shadowColor1: textColors[3], homogenize: true);
                colors = exitIndex == 0 ? brightColors : textColors;
                // "No" is centred on the point one third across the prompt's width and "Yes" on
                // the point two thirds across. The option matching exitIndex gets the bright
                // colours.
                Font.Draw(noText, fontSize, new Vector2(x + textSize2.X / 3.0 - noTextSize.X / 2.0, y + textSize2.Y).Floor(), colors[0], colors[1], drawShadow: true, shadowColor0: colors[2], shadowColor1: colors[3], homogenize: true);
                colors = exitIndex == 1 ? brightColors : textColors;
                Font.Draw(yesText, fontSize, new Vector2(x + textSize2.X * 2.0 / 3.0 - yesTextSize.X / 2.0, y + textSize2.Y).Floor(), colors[0], colors[1], drawShadow: true, shadowColor0: colors[2], shadowColor1: colors[3], homogenize: true);
            }
            // The pixel-art scale is a whole number by integer division: below 1080 lines it is 1,
            // at 1080 it is 2, and at 2160 it is 3.
            int helpScale = Math.Max(1, GraphicsDevice.BackbufferHeight / 1080 + 1);
            batch.Begin(BatchSortMode.Deferred, TextureFilter.Nearest, TextureWrap.Clamp);
            // The key indicator is right-aligned 24 pixels from the top-right corner. The help
            // button goes to its left with a gap of 4 scaled pixels.
            Vector2 keyPos = new Vector2(width - 24 - keyTextures[0].Width * helpScale, 24);
            batch.Draw(keyTextures[HasKey ? 1 : 0], new Brivizo.Rectangle(keyPos.X.Floor(), keyPos.Y.Floor(), (keyTextures[0].Width * helpScale).Floor(), (keyTextures[0].Height * helpScale).Floor()), Color.White);
            Vector2 helpPos = new Vector2(keyPos.X - (4 + helpTextures[0].Width) * helpScale, keyPos.Y);
            if (!HideHelp && (VisibleIcons == null || VisibleIcons.Count > 0))
            {
                List<Point> visibleIcons = VisibleIcons ?? defaultVisibleIcons;
                batch.Draw(helpTextures[ShowDiagram ? 1 : 0], new Brivizo.Rectangle(helpPos.X.Floor(), helpPos.Y.Floor(), (helpTextures[0].Width * helpScale).Floor(), (helpTextures[0].Height * helpScale).Floor()), Color.White);
                if (ShowDiagram)
                {
                    // The diagram is right-aligned like the key indicator and placed below the
                    // help button with the same 4-pixel scaled gap.
                    Vector2 zero = new Vector2(width - 24 - diagram.Width * helpScale, helpPos.Y + (helpTextures[0].Height + 4) * helpScale);
                    batch.Draw(diagram, new Brivizo.Rectangle(zero.X.Floor(), zero.Y.Floor(), (diagram.Width * helpScale).Floor(), (diagram.Height * helpScale).Floor()), Color.White);
                    // For each row i, the three icons take the columns that Calc.Wrap gives for 1
                    // + i, 2 + i and 3 + i over 4. Each is drawn only if that cell is in
                    // visibleIcons.
                    for (int i = 0; i < 4; i++)
                    {
                        int x;
                        x = Calc.Wrap(1 + i, 4);
                        if (visibleIcons.Contains(new Point(x, i)))
                            batch.Draw(helpIcons[2], new Brivizo.Rectangle(zero.X.Floor() + (32 + x * 19) * 2 * helpScale, zero.Y.Floor() + (28 + i * 18) * 2 * helpScale, (helpIcons[2].Width * helpScale).Floor(), (helpIcons[2].Height * helpScale).Floor()), Color.White);
                        x = Calc.Wrap(2 + i, 4);
                        if (visibleIcons.Contains(new Point(x, i)))
                            batch.Draw(helpIcons[1], new Brivizo.Rectangle(zero.X.Floor() + (32 + x * 19) * 2 * helpScale, zero.Y.Floor() + (28 + i * 18) * 2 * helpScale, (helpIcons[1].Width * helpScale).Floor(), (helpIcons[1].Height * helpScale).Floor()), Color.White);
                        x = Calc.Wrap(3 + i, 4);
                        if (visibleIcons.Contains(new Point(x, i)))
                            batch.Draw(helpIcons[0], new Brivizo.Rectangle(zero.X.Floor() + (32 + x * 19) * 2 * helpScale, zero.Y.Floor() + (28 + i * 18) * 2 * helpScale, (helpIcons[0].Width * helpScale).Floor(), (helpIcons[0].Height * helpScale).Floor()), Color.White);
                    }
                }
                Texture diagramKeyTexture = this.Game.Input.GetTextureForBind(Content, BindType.Diagram);
                if (diagramKeyTexture != null)
                {
                    // The glyph keeps its aspect ratio at keySize height.
                    double keyX = keySize / diagramKeyTexture.Height * diagramKeyTexture.Width;
                    // The binding glyph is anchored at 90% of the help button's scaled width and
                    // height, overlapping its lower-right area, and offset by Calc.Center of its
                    // own size.
                    batch.Draw(diagramKeyTexture, new RectangleF(helpPos.X + Calc.Floor(helpTextures[0].Width * helpScale * 0.9) + Calc.Center(0, keyX), helpPos.Y + Calc.Floor(helpTextures[0].Height * helpScale * 0.9) + Calc.Center(0, keySize), keyX, keySize), Color.White);
                }
            }
            batch.End();   
        }
    }
}
