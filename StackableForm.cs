using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using MiteVo.DRABETRO.DriverClient.Controls;
using SyteZa.Windows.Forms;
using Mitevo.Common;
using SyteZa.DORLELIO.Common;
namespace MiteVo.DRABETRO.DriverClient
{
    /// <summary>
    /// Base for screens kept in App.Instance.FormStack: closing a form pops it from the stack,
    /// horizontal swipes map to OnMoveLeft/OnMoveRight, and arrow keys move focus between controls.
    /// </summary>
    public class StackableForm : Form, IStackable
    {
        private bool m_bCustomPaint;
        private ColorTheme m_colorTheme;
        private Point touchPoint;

        protected ContextMenu contextMenu;
		public event ProgressChangedEventHandler ProgressChanged;
        public StackableForm()
        {
			m_colorTheme = null;
            m_bCustomPaint = true;
            // Lets the form see arrow keys before the focused child, so OnKeyDown can move focus.
            KeyPreview = true;
            Closing += stackableFormClosing;

            contextMenu = new ContextMenu();
            contextMenu.Popup += new System.EventHandler(contextMenu_Popup);
			touchPoint = new Point(0,0);
			MouseDown += OnMouseDown;
			MouseUp += OnMouseUp;
			// Runs before any child controls are added, so this loop wires nothing; subclasses
			// must hook their own controls' mouse events.
			foreach (Control c in Controls)
			{
				c.MouseDown += OnMouseDown;
				c.MouseUp += OnMouseUp;
			}
        }

		/// <summary>
		/// Цветовая тема
		/// </summary>
		public ColorTheme ColorTheme 
		{
			get { return m_colorTheme; }
			set
			{
				// Assigning the same theme again repaints nothing; assigning null keeps the old
				// colors on screen.
				if (m_colorTheme != value)
				{
					m_colorTheme = value;
					if (m_colorTheme != null)
					{
						m_colorTheme.SetColor(this);
						OnColorThemeChanged(this);
						if (this.Visible)
							this.Invalidate();
					}
				}
			} 
		}

        /// <summary>
        /// Переопределять paint
        /// </summary>
        public bool CustomPaint
        {
            get { return m_bCustomPaint; }
            set
            {
                if (m_bCustomPaint != value)
                {
                    m_bCustomPaint = value;
                    this.Invalidate();
                }
            }
        }

        public int TitleBarHeight
        {
            get
            {
				// Screen Y of the client area minus the window top gives the caption height; for
				// example 26 - 0 = 26.
				return RectangleToScreen(ClientRectangle).Top - Top;
            }
        }

        public virtual void CloseForm()
        {
            this.Close();
        }

        /// <summary>
        /// Изменилась цветовая схема
        /// </summary>
        public virtual void OnColorThemeChanged(object sender)
        {
        }

        /// <summary>
        /// Перерисовать компоненты, например, при изменении размера окна
        /// </summary>
        public virtual void RealignControls()
        {
        }

        /// <summary>
        /// Обновить данные
        /// </summary>
        public virtual void UpdateData()
        {
        }

		public virtual void CommitAction(int action)
		{
			// Action 0 opens the menu; any other value exits the application.
			if (action == 0)
				ShowMenu();
			else
				App.Instance.Exit(false);
		}

        public virtual void OnProgress(ProgressEventArgs e)
        {
            // Raises only when someone has subscribed to ProgressChanged.
            ProgressChangedEventHandler handler = ProgressChanged;
            if (handler != null)
                handler(this, e);
        }

        public void EnableControls(bool enable)
        {
            // May be called from a worker thread; it re-enters on the UI thread before touching
            // Cursor or Enabled.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<bool>(EnableControls), enable);
                return;
            }
            Cursor.Current = enable ? Cursors.Default : Cursors.WaitCursor;
            Enabled = enable;
        }

        public virtual void OnMoveLeft()
		{
		}

		public virtual void OnMoveRight()
		{
		}
		
		protected virtual void ShowMenu()
        {
            var MSN = new AppMenu(GetMenuItems());

            MSN.OnItemSelected += (name, status) => OnMenuItemSelected(name, status);
            MSN.ShowMenu();
        }

        protected virtual IEnumerable<MenuButtonInfo> GetMenuItems()
        {
            yield break;
        }

        /// <summary>
        /// Особые пункты меню
        /// </summary>
        protected virtual IEnumerable<MenuButtonInfo> GetContextMenuItems(Control parent)
        {
            yield break;
        }
        void contextMenu_Popup(object sender, EventArgs e)
        {
            OnContextMenuPopup(contextMenu.SourceControl);
        }
        /// <summary>
        /// команды меню, запускаемые в MessageBox
        /// </summary>
        protected virtual void OnMenuItemSelected(MenuCommands command, object clientStatus)
		{
			if (command == MenuCommands.None)
				return;

			try
			{
				switch(command)
				{
					case MenuCommands.GoToMessages:
						App.Instance.ShowMessagesForm();
						break;
					case MenuCommands.GoToBourse:
						App.Instance.ShowBourseForm();
						break;
					case MenuCommands.GoToOrders:
						App.Instance.ShowOrdersForm();
						break;
					case MenuCommands.GoToSettings:
                        App.Instance.FormStack.Push(typeof(frmSettingsInfo).FullName, true);
						break;
                    case MenuCommands.GoToSetLocation:
                        ((frmSendPosition)App.Instance.FormStack.Push(typeof(frmSendPosition).FullName, true)).CreateForm();
                        break;
					case MenuCommands.GoToRegistration:
						App.Instance.FormStack.Push(typeof(frmRegistration).FullName, true);
						break;
					case MenuCommands.ConnectToServer:
						App.Instance.FormStack.Push(typeof(frmInfo).FullName, true);
						App.Instance.ConnectToServer(false);
						break;
					case MenuCommands.GoToLogin:
						{
                            App.Instance.FormStack.Push(typeof(frmUserSelection).FullName, true);
							App.Instance.GetDrivers();
						}
						break;
					case MenuCommands.GoToQiwiBill:
						{
                            App.Instance.FormStack.Push(typeof(frmQiwiBill).FullName, true);
						}
						break;
				}
			}
			catch (Exception ex)
			{
				Mitevo.Common.Diagnostics.ApplicationLog.LogException(ex);
			}
		}

        /// <summary>
        /// показывает меню, выбранное в GetContextMenu,
        /// в ответ меню перенаправляет выбор в OnContextMenuItemSelected
        /// </summary>
        protected virtual void OnContextMenuPopup(Control parent)
        {
            // получаем описание крсивого меню
            var popup = new PopupMenu(GetContextMenuItems(parent));

            popup.ShowMenu();
            // The handler is attached after ShowMenu returns, so a selection is only delivered if
            // ShowMenu does not block until a choice is made.
            popup.OnItemSelected += OnContextMenuItemSelected;
        }

        /// <summary>
        /// Выполняется в случае выбора одного из пунктов контекстного меню
        /// </summary>
        /// <param name="tag">Объект, к которому относится меню</param>
        protected virtual void OnContextMenuItemSelected(MenuCommands command, object tag)
        {
            OnMenuItemSelected(command, null);
        }

        /// <summary>
        /// Список элементов статусной строки
        /// </summary>
        public virtual string[] GetStatusBarMenuItems()
        {
            return new string[] { (Strings.StrMenu), 
						        (Strings.StrExit) };
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
        }

        protected override void OnResize(EventArgs e)
        {
            // Controls are realigned before base.OnResize raises Resize, so Resize handlers see
            // the new layout.
            RealignControls();
            base.OnResize(e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // A form gets its size before it is shown, when the screens that lay out only while
            // visible skip RealignControls; they are laid out as they come up.
            if (Visible)
                RealignControls();
            base.OnVisibleChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// With CustomPaint on, the background is not erased, leaving the drawing to the form
			// or its theme.
			if (!m_bCustomPaint)
				base.OnPaintBackground(e);
		}


        /// <summary>
        /// Depth-first search for the focused descendant; returns null when nothing inside has
        /// focus.
        /// </summary>
        Control FindFocusedControl(Control ctrl)
        {
            Control ctrlRet = null;
            for (int i = 0; i < ctrl.Controls.Count; i++)
            {
                if (ctrl.Controls[i].Focused == false)
                {
                    ctrlRet = FindFocusedControl(ctrl.Controls[i]);
                    if (ctrlRet != null)
                    {
                        break;
                    }
                }
                else
                {
                    ctrlRet = ctrl.Controls[i];
                    break;
                }
            }
            return ctrlRet;
        }

        void SelectNextControl(Control ctrl, bool forward)
        {
            this.SelectNextControl(FindFocusedControl(ctrl), forward, true, true, true);
        }


		protected override void OnKeyDown(KeyEventArgs e)
		{
            Control ctrl = FindFocusedControl(this);
            switch (e.KeyCode)
            {
                case Keys.Left:
                    SelectNextControl(this,false);
                    break;
                case Keys.Right:
                    SelectNextControl(this, true);
                    break;
                case Keys.Up:
                    // Up and Down move focus only out of a TextBox, so lists and combo boxes keep
                    // their own arrow-key handling.
                    if (ctrl is TextBox)
                        SelectNextControl(this, false);
                    break;
                case Keys.Down :
                    if (ctrl is TextBox)
                        SelectNextControl(this, true);
                    break;
            }
            base.OnKeyDown(e);
        }

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
		}

        void stackableFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            FromStackCleanUp();
        }

        /// <summary>
        /// Removes the top entry and then this form's entry by its type name; both steps run
        /// for every close, including closes started from code.
        /// </summary>
        protected virtual void FromStackCleanUp()
        {
            App.Instance.FormStack.Pop(1);
            App.Instance.FormStack.Remove(GetType().FullName);
        }

        
        protected void OnMouseUp(object sender, MouseEventArgs e)
        {
            // A zero coordinate means no press is pending, so a press exactly on the left or top
            // edge is ignored as well.
            if ((touchPoint.X == 0) || (touchPoint.Y == 0))
                return;
            // Horizontal moves under 100 pixels count as taps; for example 180 -> 120 (60 px) does
            // nothing, 200 -> 60 (140 px) counts as a left swipe.
            if (Math.Abs(touchPoint.X - e.X) < 100)
                return;
            // The finger moved right when the release X is greater than the press X.
            if (touchPoint.X - e.X < 0)
                OnMoveRight();
            else
                OnMoveLeft();
            // Reset only after a swipe; a tap leaves the press point set until the next MouseDown
            // replaces it.
            touchPoint = new Point(0,0);
            
        }
		
        protected void OnMouseDown(object sender, MouseEventArgs e)
        {
            touchPoint = new Point(e.X, e.Y);
        }

    }


}
