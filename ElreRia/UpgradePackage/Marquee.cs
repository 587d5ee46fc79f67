/*
 * A WinForms control that shows indeterminate progress as a block bouncing between the edges. A 50
 * ms timer moves _position by _step on each tick and repaints. OnPaint draws the block only while
 * the timer runs, so after Stop the repaint shows just the empty frame. Start resets the block to
 * the left edge moving right.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElreRia.UpgradePackage
{
    /// <summary>
    /// 滚动进度条：不知道总进度时，用一段来回移动的色块表示升级正在进行。
    /// Start 开始滚动，Stop 停止并清空色块。
    /// </summary>
    public class Marquee : Control
    {
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so timer_Tick can change state and
        /// invalidate without marshalling.
        /// </summary>
        private readonly Timer _timer;
        private int _position;
        /// <summary>
        /// The step is in pixels per tick, and its sign gives the direction.
        /// </summary>
        private int _step = 6;

        public Marquee()
        {
            // Double buffering with user painting avoids flicker. ResizeRedraw makes a resize
            // repaint, which matters because the block width depends on Width.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            _timer = new Timer();
            _timer.Interval = 50;
            _timer.Tick += new EventHandler(timer_Tick);
        }

        /// <summary>
        /// 开始滚动
        /// </summary>
        public void Start()
        {
            _position = 0;
            // Taking the absolute value makes the block start moving right, even if it was stopped
            // while moving left.
            _step = Math.Abs(_step);
            _timer.Start();
        }

        /// <summary>
        /// 停止滚动
        /// </summary>
        public void Stop()
        {
            _timer.Stop();
            Invalidate();
        }

        private int BlockWidth
        {
            // A quarter of the width, but never below 10 px. For example, a width of 200 gives 50,
            // and a width of 30 gives 10.
            get { return Math.Max(10, Width / 4); }
        }

        /// <summary>
        /// 色块到达两端时反向移动
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            _position += _step;
            // For example, with width 200 and block 50, position 144 plus 6 gives 150. Since 150 +
            // 50 ≥ 199, it is clamped to 149 and the step turns to -6.
            if (_position + BlockWidth >= Width - 1 || _position <= 0)
            {
                _position = Math.Max(0, Math.Min(_position, Width - 1 - BlockWidth));
                _step = -_step;
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            if (_timer.Enabled)
            {
                // The offset of 1 and the height minus 2 keep the block inside the 1 px frame.
                e.Graphics.FillRectangle(SystemBrushes.Highlight, _position + 1, 1, BlockWidth, Height - 2);
            }
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is disposed with the control so it stops ticking on a disposed object.
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
