using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Mitevo.Common.Diagnostics;

namespace MiteVo.DRABETRO.DriverClient.Controls
{
    /// <summary>
    /// Base of the rows of the orders, messages and bourse lists. A double tap raises
    /// OnItemDoubleClick with ItemText; holding the finger down (or the right button) opens the
    /// row's context menu, whose choice goes to OnMenuItemSelected. Mouse presses on the child
    /// controls are passed on as the row's own MouseDown/MouseUp, so the list can still swipe.
    /// </summary>
    public class ContainerListItem : Panel
    {
        private const int HoldInterval = 700;
        private const int HoldTolerance = 10;

        private readonly Timer m_holdTimer;
        private Point m_pressPoint;
        private int m_lastPressTime;

        public event Action<string> OnItemDoubleClick;

        /// <summary>
        /// Pixels left of the text kept for the icon or check box.
        /// </summary>
        public int WidthCorrection { get; set; }

        /// <summary>
        /// Full text of the row.
        /// </summary>
        public string ItemText { get; set; }

        public ContainerListItem()
        {
            m_holdTimer = new Timer { Interval = HoldInterval };
            m_holdTimer.Tick += HoldTimerTick;
        }

        protected void InvokeOnItemDoubleClick()
        {
            var handler = OnItemDoubleClick;
            if (handler != null)
                handler(ItemText);
        }

        protected virtual IEnumerable<MenuButtonInfo> GetContextMenuItems()
        {
            yield break;
        }

        protected virtual void OnMenuItemSelected(MenuCommands command, object tag)
        {
        }

        protected void ShowContextMenu()
        {
            var popup = new PopupMenu(GetContextMenuItems()) { Tag = Tag };
            popup.OnItemSelected += ContextMenuItemSelected;
            popup.ShowMenu();
        }

        private void ContextMenuItemSelected(MenuCommands command, object tag)
        {
            try
            {
                OnMenuItemSelected(command, tag);
            }
            catch (Exception ex)
            {
                ApplicationLog.LogException(ex);
            }
        }

        private void HoldTimerTick(object sender, EventArgs e)
        {
            m_holdTimer.Stop();
            ShowContextMenu();
        }

        /// <summary>
        /// Two presses close in time and place are a double tap, counted here since the child
        /// controls of the row don't all report double clicks.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            bool doubleTap = e.Button == MouseButtons.Left && m_lastPressTime != 0
                             && unchecked(Environment.TickCount - m_lastPressTime) <= SystemInformation.DoubleClickTime
                             && Math.Abs(e.X - m_pressPoint.X) <= HoldTolerance && Math.Abs(e.Y - m_pressPoint.Y) <= HoldTolerance;
            m_lastPressTime = doubleTap ? 0 : Environment.TickCount;
            m_pressPoint = e.Location;
            if (e.Button == MouseButtons.Right)
                ShowContextMenu();
            else if (!doubleTap)
                m_holdTimer.Start();
            base.OnMouseDown(e);
            if (doubleTap)
                InvokeOnItemDoubleClick();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // A finger that moves is swiping, not holding.
            if (m_holdTimer.Enabled && (Math.Abs(e.X - m_pressPoint.X) > HoldTolerance || Math.Abs(e.Y - m_pressPoint.Y) > HoldTolerance))
                m_holdTimer.Stop();
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            m_holdTimer.Stop();
            base.OnMouseUp(e);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.MouseDown += ChildMouseDown;
            e.Control.MouseMove += ChildMouseMove;
            e.Control.MouseUp += ChildMouseUp;
        }

        private MouseEventArgs ToOwn(object sender, MouseEventArgs e)
        {
            Point p = PointToClient(((Control)sender).PointToScreen(e.Location));
            return new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta);
        }

        private void ChildMouseDown(object sender, MouseEventArgs e) { OnMouseDown(ToOwn(sender, e)); }
        private void ChildMouseMove(object sender, MouseEventArgs e) { OnMouseMove(ToOwn(sender, e)); }
        private void ChildMouseUp(object sender, MouseEventArgs e) { OnMouseUp(ToOwn(sender, e)); }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_holdTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
