/*
 * Plain data holder describing one display column: its name, its position, a width kept as a
 * string, its visibility and its tooltip. The setters skip equal values but raise no change
 * notification, so a bound view will not see later edits.
 */
namespace Lorvavex.Solveno.SIExplorer.Data
{
    public class DisplayColumns
    {
        private string name;
        private int position;
        private string width;
        private bool visibility;
        private string toolTip;

        // Properties
        public string Name
        {
            get => name;
            set
            {
                if (name == value) return;
                name = value;
            }
        }

        public int Position
        {
            get => position;
            set
            {
                if (position == value) return;
                position = value;
            }
        }

        public string Width
        {
            get => width;
            set
            {
                if (width == value) return;
                width = value;
            }
        }

        public bool Visibility
        {
            get => visibility;
            set
            {
                if (visibility == value) return;
                visibility = value;
            }
        }

        public string ToolTip
        {
            get => toolTip;
            set
            {
                if (toolTip == value) return;
                toolTip = value;
            }
        }

        /// <summary>
        /// Returns the class name, not the column Name, so every instance shows the same text when
        /// displayed or logged.
        /// </summary>
        public override string ToString()
        {
            return GetType().Name;
        }
    }
}
