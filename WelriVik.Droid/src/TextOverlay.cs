/*
 * Grid that places one label at an offset from a chosen corner of itself. The grid has three rows
 * and three columns with the label in the auto-sized middle cell; on the anchored side the outer
 * row or column gets an absolute size, and on the opposite side a star size takes the rest. PosX
 * and PosY are fractions of the overlay's allocated width and height, turned into those absolute
 * sizes by SetPos whenever an anchor, a position or the size changes.
 */
using Xamarin.Forms;

namespace WelriVik
{
    public class TextOverlay : Grid
    {
        public enum HorizontalSide
        {
            Left,
            Right
        }

        public enum VerticalSide
        {
            Top,
            Bottom
        }

        private Label _Label;
        private float _PosX = 0.0f;
        private float _PosY = 0.0f;
        private double _width;
        private double _height;
        /// <summary>
        /// Stays false until the constructor has set both anchors, so those first setter calls
        /// leave the offsets at 0.
        /// </summary>
        private bool initialised = false;

        private HorizontalSide _horizontalAnchor;
        private VerticalSide _verticalAnchor;

        public TextOverlay() : base()
        {
            // Set up Grid
            this.RowDefinitions = new RowDefinitionCollection();
            this.RowDefinitions.Add(new RowDefinition());
            this.RowDefinitions.Add(new RowDefinition());
            this.RowDefinitions.Add(new RowDefinition());
            this.ColumnDefinitions = new ColumnDefinitionCollection();
            this.ColumnDefinitions.Add(new ColumnDefinition());
            this.ColumnDefinitions.Add(new ColumnDefinition());
            this.ColumnDefinitions.Add(new ColumnDefinition());
            // The middle row and column size to the label; the outer ones are sized by the anchor
            // setters just below.
            this.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Auto);
            this.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Auto);
            this.VerticalAnchor = VerticalSide.Top;
            this.HorizontalAnchor = HorizontalSide.Left;
            initialised = true;
        }

        public Label OverlayLabel
        {
            get { return _Label; }
            set
            {
                // Each assigned label is placed in the middle cell and added to Children.
                _Label = value;
                Grid.SetRow(_Label, 1);
                Grid.SetColumn(_Label, 1);
                this.Children.Add(_Label);
            }
        }


        public HorizontalSide HorizontalAnchor
        {
            get { return this._horizontalAnchor; }
            set
            { 
                this._horizontalAnchor = value;
                // Resets the anchored column to 0 and gives the other one the free space; SetPos
                // then restores the PosX offset once a size is known.
                if (_horizontalAnchor == HorizontalSide.Left)
                {
                    ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Absolute);
                    ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                    ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Absolute);
                }
                SetPos();
            }
        }

        public VerticalSide VerticalAnchor
        {
            get { return this._verticalAnchor; }
            set
            {
                this._verticalAnchor = value;
                if (_verticalAnchor == VerticalSide.Top)
                {
                    RowDefinitions[0].Height = new GridLength(0, GridUnitType.Absolute);
                    RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                    RowDefinitions[2].Height = new GridLength(0, GridUnitType.Absolute);
                }
                SetPos();
            }
        }

        public float PosX
        {
            get { return this._PosX; }
            set
            {
                _PosX = value;
                SetPos();
            }
        }

        public float PosY
        {
            get { return this._PosY; }
            set
            {
                _PosY = value;
                SetPos();
            }
        }

        private void SetPos()
        {
            // Both sizes must be positive, which holds only after OnSizeAllocated has run with a
            // real size.
            if (initialised && _width > 0 && _height > 0)
            {
                // Truncates to whole units: width 400 and PosX 0.25 give 100, so a left anchor
                // puts the label 100 from the left edge, and a right anchor puts its right edge
                // 100 from the right edge.
                int pos = (int)(_width * PosX);
                if (HorizontalAnchor == HorizontalSide.Left)
                {
                    ColumnDefinitions[0].Width = new GridLength(pos, GridUnitType.Absolute);
                }
                else
                {
                    ColumnDefinitions[2].Width = new GridLength(pos, GridUnitType.Absolute);
                }

                pos = (int)(_height * PosY);
                if (VerticalAnchor == VerticalSide.Top)
                {
                    RowDefinitions[0].Height = new GridLength(pos, GridUnitType.Absolute);
                }
                else
                {
                    RowDefinitions[2].Height = new GridLength(pos, GridUnitType.Absolute);
                }
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            _width = width;
            _height = height;
            // Runs before the base layout so the new row and column sizes are already set when it
            // arranges the children.
            SetPos();
            base.OnSizeAllocated(width, height);
        }
    }
}
