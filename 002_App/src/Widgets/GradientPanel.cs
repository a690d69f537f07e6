/*
 * A panel that paints its whole area with a two-color linear gradient. Each property setter stores
 * its value and calls Invalidate. OnPaint rebuilds the brush from all seven fields on every paint,
 * so the properties can be set in any order. The orientation flag sets the direction unless the
 * diagonal flag overrides it. The forward flag decides which color comes first, and an optional
 * bell shape moves the second color to 70% of the span.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Widgets
{
    internal class GradientPanel : Panel
    {
        private Color startColor;
        private Color endColor;
        private bool isHorizontal;
        private bool isForward;
        private bool isDualGradient;
        private bool useFirstDirection;
        private bool useSigmaBell;

        public GradientPanel()
        {
            // Avoid flickering.
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            // ResizeRedraw above repaints the whole panel on every resize, which the gradient
            // needs because its colors are spread over the full bounds.
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            // UserPaint together with AllPaintingInWmPaint leaves all drawing, background
            // included, to OnPaint.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.ContainerControl, true);

            // Default gradient settings.
            startColor = System.Drawing.SystemColors.ActiveCaption;
            endColor = System.Drawing.SystemColors.Control;
            isHorizontal = true;
            isForward = true;
            isDualGradient = false;
            useSigmaBell = false;
            useFirstDirection = true;
        }

        //--- Properties

        public Color StartColor
        {
            get
            {
                return startColor;
            }
            set
            {
                startColor = value;
                this.Invalidate();
            }
        }

        public bool UseSigmaBell
        {
            get
            {
                return useSigmaBell;
            }
            set
            {
                useSigmaBell = value;
                this.Invalidate();
            }
        }

        public bool IsHorizontal
        {
            get
            {
                return isHorizontal;
            }
            set
            {
                isHorizontal = value;
                this.Invalidate();
            }
        }

        public bool IsDualGradient
        {
            get
            {
                return isDualGradient;
            }
            set
            {
                // When true, this overrides IsHorizontal in OnPaint and picks a diagonal mode from
                // UseFirstDirection.
                isDualGradient = value;
                this.Invalidate();
            }
        }

        public bool UseFirstDirection
        {
            get
            {
                return useFirstDirection;
            }
            set
            {
                // Read only while IsDualGradient is true: true gives ForwardDiagonal and false
                // gives BackwardDiagonal.
                useFirstDirection = value;
                this.Invalidate();
            }
        }

        public bool IsForward
        {
            get
            {
                return isForward;
            }
            set
            {
                isForward = value;
                this.Invalidate();
            }
        }

        public Color EndColor
        {
            get
            {
                return endColor;
            }
            set
            {
                endColor = value;
                this.Invalidate();
            }
        }

        //--- Protected Methods

        protected override void OnPaint(PaintEventArgs e)
        {
            LinearGradientMode mode;
            Color firstColor = startColor;
            Color secondColor = endColor;

            // The direction is set in three steps: orientation, then the color swap, then the
            // diagonal override. For example, IsHorizontal true, IsDualGradient true and
            // UseFirstDirection false paint BackwardDiagonal.
            if (isHorizontal)
            {
                mode = LinearGradientMode.Horizontal;
            }
            else
            {
                mode = LinearGradientMode.Vertical;
            }

            // Reversing swaps the colors rather than the mode, so EndColor is painted at the start
            // edge.
            if (!isForward)
            {
                firstColor = endColor;
                secondColor = startColor;
            }

            if (isDualGradient)
            {
                if (useFirstDirection)
                {
                    mode = LinearGradientMode.ForwardDiagonal;
                }
                else
                {
                    mode = LinearGradientMode.BackwardDiagonal;
                }
            }

            // A panel with zero width or height is skipped, because LinearGradientBrush rejects a
            // rectangle with no area.
            if ((this.Width > 0) && (this.Height > 0))
            {
                Rectangle bounds = new Rectangle(0, 0, this.Width, this.Height);
                LinearGradientBrush brush = new LinearGradientBrush(bounds, firstColor, secondColor, mode);

                if (!useSigmaBell)
                {
                    e.Graphics.FillRectangle(brush, bounds);
                }
                else
                {
                    // A focus of 0.7 puts the pure second color 70% of the way along the gradient,
                    // blending back to the first color at both edges.
                    brush.SetSigmaBellShape(0.7f);
                    e.Graphics.FillRectangle(brush, bounds);
                }
                // The brush is created on every paint and released here.
                brush.Dispose();
            }
        }
    }
}
