/*
 * Holds shared constants and global settings: the timing values, integer codes for directions,
 * input types, entity kinds and flip modes, and negative scene ids. It also keeps localizable
 * window-mode labels, a changeable water colour and camera-rewind flag, and the active input
 * category. An optional override can temporarily replace the input category.
 */
using System;

using Brivizo;
using Brivizo.Localization;

namespace LD32
{
    public static class Engine
    {
		#region Useful Constants
		/// <summary>
		/// Sizing constants used by other code; nothing in this class reads them.
		/// </summary>
		public const double ButtonSizeScalar = 1.55;
		public const double ButtonSpace = 1.2;
		public const int HudScalar = 1080;
		#endregion
        public static readonly TimeSpan MoveDuration
            = TimeSpan.FromSeconds(0.235);

		public static readonly TimeSpan PunchPause
			= TimeSpan.FromSeconds(0.45);

		// Move flags
        public const int DirNone = -1;
        public const int DirDown = 0;
        public const int DirUp = 1;
        public const int DirLeft = 2;
        public const int DirRight = 3;

        // Input flags
        public const int InputDown = 0;
        public const int InputHold = 1;

        // Entity flags
        public const int EntUnknown = 0;
        public const int EntPlayer = 1;
        public const int EntKey = 2;
        public const int EntDoor = 3;
        public const int EntHatA = 4;
        public const int EntHatB = 5;
        public const int EntHatC = 6;
        public const int EntHatD = 7;
        public const int EntGuestA = 8;
        public const int EntGuestB = 9;
        public const int EntGuestC = 10;
        public const int EntGuestD = 11;

        // Flip Flags
		public const int FxNone = 0;
		public const int FxMirror = 1;
        public const int FxFlipped = 2;

		// Menu/Scene Names
		public const int SceneTitle = -1;
		/// <summary>
		/// Scene ids are negative; CustomMapSelect.Cancel passes SceneTitle (-1) to
		/// Game.SkipToScene.
		/// </summary>
		public const int SceneCredits = -2;
		public const int SceneMapSelect = -3;
        public const int SceneOptions = -4;
		public const int SceneCustomMaps = -5;
		public const int SceneCustomLevel = -6;
		public const int SceneMapEditor = -7;
        public const int SceneIntro = -8;
		
		// Window modes
		[Localizable]
		public static string
			Fullscreen = "Fullscreen",
			Windowed = "Windowed",
			Borderless = "Fullscreen Windowed";
		
		// Background colors
		private static Color waterColor = new Color(64, 160, 192, 255);
		/// <summary>
		/// Defaults to RGBA (64, 160, 192, 255) until set.
		/// </summary>
		public static Color WaterColor
		{
			get
			{
				return Engine.waterColor;
			}
			set
			{
				Engine.waterColor = value;
			}
		}
		
		// Rewind camera positions
		private static bool undoCameraPosition = true;
		/// <summary>
		/// Defaults to true.
		/// </summary>
		public static bool UndoCameraPosition
		{
			get
			{
				return undoCameraPosition;
			}
			set
			{
				Engine.undoCameraPosition = value;
			}
		}
		
        #region Input Types
        private static InputCategory inputCategory;
        /// <summary>
        /// A null value means no override is in force.
        /// </summary>
        private static InputCategory? overrideInputCategory;
        /// <summary>
        /// An override wins whenever one is set. For example, after SwitchControllerType(A) and
        /// ForceControllerType(B) this returns B, and after ForceControllerType(null) it returns A
        /// again.
        /// </summary>
        public static InputCategory InputCategory
        {
            get
            {
                if (Engine.overrideInputCategory.HasValue)
                    return Engine.overrideInputCategory.Value;
                return Engine.inputCategory;
            }
        }
        /// <summary>
        /// The stored category stays hidden while an override is set.
        /// </summary>
        public static void SwitchControllerType(InputCategory inputCategory)
        {
            Engine.inputCategory = inputCategory;
        }
        public static void ForceControllerType(InputCategory? inputCategory)
        {
            overrideInputCategory = inputCategory;
        }
		#endregion
    }
}
