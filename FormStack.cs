/*
 * Keeps a cache of StackableForm instances in InnerList and a separate navigation stack of Type
 * objects in m_stackList, whose last entry picks ActiveForm. Push finds a cached form by type
 * name, or creates one through Preload, then shows it, hides the previous top and records its
 * type. Pop and FormClosing step back to an earlier entry. Handlers subscribed through the Form*
 * events are stored and attached both to forms already cached and to those Preload creates later.
 * Theme and window state are pushed to every cached form, and Maximized makes ShowForm go full
 * screen through SHFullScreen.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using SyteZa.Win32;
using SyteZa.MiteVo;
using SyteZa.Windows.Forms;

namespace MiteVo.DRABETRO.DriverClient
{
	/// <summary>
	/// Doesn't contain even one public field or method from CollectionBase class
	/// </summary>
	public class FormStack : CollectionBase
	{
		/// <summary>
		/// Flag values passed to WinAPI.SHFullScreen, one for the Normal window state and one for
		/// any other state; both the WindowState setter and ShowForm use them.
		/// </summary>
		private const uint NormalScreenFlags = 0x11;
		private const uint FullScreenFlags = 0x2A;

		/// <summary>
		/// Holds Type objects, not forms, with the last element as the top; the same type can
		/// appear more than once, since Show adds its type even when that type is already on top.
		/// </summary>
		private readonly ArrayList m_stackList = new ArrayList();
		private ColorTheme m_colorTheme;
		/// <summary>
		/// Copied to every cached form when it changes and to each new form in Preload; Maximized
		/// also switches ShowForm to its full-screen path.
		/// </summary>
		private FormWindowState m_windowState = FormWindowState.Normal;

		#region Properties
		public ColorTheme ColorTheme
		{
			set
			{
				// The value is stored even when it is null, but null is never assigned to the
				// forms, so they keep their previous theme.
				m_colorTheme = value;
				if (m_colorTheme != null)
				{
					foreach (StackableForm form in List)
						form.ColorTheme = m_colorTheme;
				}
			}
			get
			{
				return m_colorTheme;
			}
		}
		public FormWindowState WindowState
		{
			set
			{
                // Setting the value it already has does nothing; otherwise every cached form gets
                // the new state, and SHFullScreen is called for the active form only.
                if (!m_windowState.Equals(value))
                {
                    m_windowState = value;
                    foreach (StackableForm form in List)
                        form.WindowState = m_windowState;

                    StackableForm activeForm = ActiveForm;

                    if (activeForm != null)
                    {
                        if (m_windowState.Equals(FormWindowState.Normal))
                            WinAPI.SHFullScreen(activeForm.Handle, NormalScreenFlags);
                        else
                            WinAPI.SHFullScreen(activeForm.Handle, FullScreenFlags);
                    }
                }
			}
			get
			{
				return m_windowState;
			}
		}
		public event EventHandler ActiveFormChanged
		{
			add
			{
				m_activeFormChangedEvent += value;
			}
			remove
			{
				m_activeFormChangedEvent -= value;
			}
		}
		public event EventHandler Closing
		{
			add
			{
				m_closingEvent += value;
			}
			remove
			{
				m_closingEvent -= value;
			}
		}
		public event EventHandler FormActivated
		{
			add
			{
				// Stored so that Preload can attach it to forms created later, and attached now to
				// every form already cached; the other Form* events follow the same pattern.
				m_formActivated += value;
				foreach (StackableForm form in List)
					form.Activated += value;
			}
			remove
			{
				m_formActivated -= value;
				foreach (StackableForm form in List)
					form.Activated -= value;
			}
		}
		public event EventHandler FormDectivate
		{
			add
			{
				m_formDeactivate += value;
				foreach (StackableForm form in List)
					form.Deactivate += value;
			}
			remove
			{
				m_formDeactivate -= value;
				foreach (StackableForm form in List)
					form.Deactivate -= value;
			}
		}
		public event KeyEventHandler FormKeyDown
		{
			add
			{
				m_formKeyDownEvent += value;
				foreach (StackableForm form in List)
					form.KeyDown += value;
			}
			remove
			{
				m_formKeyDownEvent -= value;
				foreach (StackableForm form in List)
					form.KeyDown -= value;
			}
		}
		public event KeyEventHandler FormKeyUp
		{
			add
			{
				m_formKeyUpEvent += value;
				foreach (StackableForm form in List)
					form.KeyUp += value;
			}
			remove
			{
				m_formKeyUpEvent -= value;
				foreach (StackableForm form in List)
					form.KeyUp -= value;
			}
		}
		public event PaintEventHandler FormPaint
		{
			add
			{
				m_formPaintEvent += value;
				foreach (StackableForm form in List)
					form.Paint += value;
			}
			remove
			{
				m_formPaintEvent -= value;
				foreach (StackableForm form in List)
					form.Paint -= value;
			}
		}
		public event MouseEventHandler FormMouseDown
		{
			add
			{
				m_formMouseDownEvent += value;
				foreach (StackableForm form in List)
					form.MouseDown += value;
			}
			remove
			{
				m_formMouseDownEvent -= value;
				foreach (StackableForm form in List)
					form.MouseDown -= value;
			}
		}
		public event MouseEventHandler FormMouseUp
		{
			add
			{
				m_formMouseUpEvent += value;
				foreach (StackableForm form in List)
					form.MouseUp += value;
			}
			remove
			{
				m_formMouseUpEvent -= value;
				foreach (StackableForm form in List)
					form.MouseUp -= value;
			}
		}

		/// <summary>
		/// Gets active form showing to user
		/// </summary>
		public StackableForm ActiveForm
		{
			get
			{
				int count = m_stackList.Count;
				if (count > 0)
				{
					// The top Type is resolved through Get by its full name, and Get matches on
					// the short type Name, so the result is the first cached form with that short
					// name.
					Type type = (Type)m_stackList[count - 1];

					return Get(type.FullName);
				}
				else
					return null;
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Raised by Close with the active form as sender, and by Remove and FormClosing with this
		/// FormStack as sender.
		/// </summary>
		public event EventHandler m_closingEvent;
		public event EventHandler m_activeFormChangedEvent;
		private event EventHandler m_formActivated;
		private event EventHandler m_formDeactivate;
		private event KeyEventHandler m_formKeyDownEvent;
		private event KeyEventHandler m_formKeyUpEvent;
		private event MouseEventHandler m_formMouseDownEvent;
		private event MouseEventHandler m_formMouseUpEvent;
		private event PaintEventHandler m_formPaintEvent;
		#endregion

		/// <summary>
		/// Disposes all cached forms
		/// </summary>
		public void Stop()
		{
			// Each cached form is disposed before the cache is emptied; m_stackList is not touched
			// here.
			for (int i = 0; i < InnerList.Count; i++)
			{
				Form form = (Form)InnerList[i];
				form.Dispose();
			}
			List.Clear();
		}
		/// <summary>
		/// Fires when current form in ActiveForm should be closed
		/// </summary>
		public void Close()
		{
			// The sender is ActiveForm, which is null when the stack is empty.
			if (m_closingEvent != null)
				m_closingEvent(ActiveForm, null);
		}
		/// <summary>
		/// Adds the new form calling new instance of type by name
		/// </summary>
		public StackableForm Push(string formName, bool visible)
		{
			// formName must be a name Type.GetType can resolve, but cached forms are matched only
			// on the short Name, so two types with the same short name would share one cache
			// entry.
			Type type = Type.GetType(formName);
			StackableForm form;
			Form currentForm;
			int i;
			lock (this)
			{
				// Captured before anything changes, so that it can be hidden once the requested
				// form has been shown.
				currentForm = ActiveForm;

				i = 0;
				foreach (StackableForm storedForm in InnerList)
				{
					if (storedForm.GetType().Name.Equals(type.Name))
					{
						// Pushing the form that is already on top returns it at once, without
						// refreshing it, raising events or adding another stack entry.
						if (!storedForm.Equals(currentForm))
						{
							if (visible)
							{
								storedForm.UpdateData();
								if (m_activeFormChangedEvent != null)
									m_activeFormChangedEvent(storedForm, null);
							}

							ShowForm(storedForm, visible);

							// For visible true the previous form is hidden once the pushed form is
							// shown; for false ShowForm leaves the pushed form invisible, so the
							// previous one stays visible.
							if (currentForm != null && !currentForm.Equals(storedForm))
								currentForm.Visible = !storedForm.Visible;

							if (visible)
								m_stackList.Add(type);
						} 
						return storedForm;
					}
					i++;
				}

				// No cached form of this type exists, so Preload creates it, applies theme, window
				// state and handlers, and adds it to the cache.
				form = (StackableForm)Preload(type);
				if (visible)
				{
					form.UpdateData();
					if (m_activeFormChangedEvent != null)
						m_activeFormChangedEvent(form, null);
				}

				ShowForm(form, visible);
				if (currentForm != null && !currentForm.Equals(form))
					currentForm.Visible = !visible;

				// Only forms created here get this hook; a form made by calling Preload directly
				// is not routed through FormClosing.
				form.Closing += new System.ComponentModel.CancelEventHandler(FormClosing);

				// A push with visible false only caches the form and leaves the navigation stack
				// unchanged.
				if (visible)
					m_stackList.Add(type);
			}
			return form;
		}
		/// <summary>
		/// Removes the number of last forms and show new last one
		/// </summary>
		public void Pop(uint FormsToPop)
		{
			// Pop never empties the stack. With 3 entries, Pop(3) or any larger count does
			// nothing, while Pop(2) leaves one entry to show.
			if (m_stackList.Count <= FormsToPop)
			{
				return;
			}

			Form currentForm = ActiveForm;

			for (int i = 0; i < FormsToPop; i++)
				m_stackList.RemoveAt(m_stackList.Count - 1);

			foreach (StackableForm storedForm in InnerList)
			{
				// This compares exact Type objects, unlike Push, Get and Remove, which compare
				// short type names.
				if (storedForm.GetType().Equals(m_stackList[m_stackList.Count - 1]))
				{
					storedForm.UpdateData();
					if (m_activeFormChangedEvent != null)
						m_activeFormChangedEvent(storedForm, null);

					ShowForm(storedForm, true);

					if (currentForm != null && !currentForm.Equals(storedForm))
						currentForm.Visible = false;

					break;
				}
			}
		}

		/// <summary>
		/// Activator.CreateInstance needs a public parameterless constructor, and the type must
		/// implement IStackable and derive from StackableForm, or the casts throw.
		/// </summary>
		public IStackable Preload(Type formType)
		{	
			IStackable instantiatedForm = (IStackable)Activator.CreateInstance(formType);
			StackableForm form = (StackableForm)instantiatedForm;
			if (m_colorTheme != null)
				form.ColorTheme = m_colorTheme;

			#region Control methods registration

			form.MinimizeBox = false;
			// Every new form starts with the stack's current window state, and the stored handlers
			// are attached here.
			form.WindowState = m_windowState;
			form.Activated += m_formActivated;
			form.Deactivate += m_formDeactivate;
			form.KeyDown += m_formKeyDownEvent;
			form.KeyUp += m_formKeyUpEvent;
			form.MouseDown += m_formMouseDownEvent;
			form.MouseUp += m_formMouseUpEvent;
			form.Paint += m_formPaintEvent;

			#endregion
			// The form goes into the cache only; it is not put on the navigation stack.
			InnerList.Add(instantiatedForm);
			return instantiatedForm;
		}
		/// <summary>
		/// Walks the cache and returns the first form whose short type Name matches; returns null
		/// when none does.
		/// </summary>
		public StackableForm Get(string FormName)
		{
			Type type = Type.GetType(FormName);
			StackableForm form = null;
			int i = 0;
			foreach (StackableForm instantiatedForm in InnerList)
			{
				if (instantiatedForm.GetType().Name.Equals(type.Name))
				{
					form = (StackableForm)InnerList[i];
					break;
				}
				i++;
			}
			return form;
		}
		public StackableForm Get(int index)
		{
			// An index outside the cache yields null instead of an exception.
			if (index < 0 || index >= InnerList.Count)
				return null;
			else
				return InnerList[index] as StackableForm;
		}
		public void Remove(string formName)
		{
			Type type = Type.GetType(formName);
			foreach (StackableForm instantiatedForm in InnerList)
			{
				if (instantiatedForm.GetType().Name.Equals(type.Name))
				{
					// ArrayList.Remove takes out only the first matching stack entry; the form is
					// dropped from the cache but not disposed.
					m_stackList.Remove(type);
					InnerList.Remove(instantiatedForm);
					// When no stack entries remain, the closing event is raised and Clear empties
					// the whole cache.
					if (m_stackList.Count == 0)
					{
						if (m_closingEvent != null)
							m_closingEvent(this, null);
						Clear();
					}
					// Leaving the loop at once is required, because InnerList was just changed and
					// the enumerator cannot continue.
					break;
				}
			}
		}
		/// <summary>
		/// Shows a form that is already cached; unlike Push, it creates nothing, returns nothing
		/// and adds the type to the stack even if it is already on top.
		/// </summary>
		public void Show(string formName)
		{
			Type type = Type.GetType(formName);

			Form currentForm = ActiveForm;

			foreach (StackableForm storedForm in InnerList)
			{
				if (storedForm.GetType().Name.Equals(type.Name))
				{
					storedForm.UpdateData();
					if (m_activeFormChangedEvent != null)
						m_activeFormChangedEvent(storedForm, null);

					ShowForm(storedForm, true);

					if (currentForm != null)
						if (!currentForm.Equals(storedForm))
							currentForm.Visible = false;
					m_stackList.Add(type);
				}
			}
		}

		private void ShowForm(Form form, bool visible)
		{
            // The taskbar is hidden while the form is made visible, brought to the foreground and
            // set full screen, then shown again; the catch restores it if any step throws.
            if (visible && m_windowState == FormWindowState.Maximized)
            {
                try
                {
                    TaskBar.Hide();
                    form.Visible = visible;
                    WinAPI.SetForegroundWindow(form.Handle);

                    uint flags = FullScreenFlags;

                    bool succesful = WinAPI.SHFullScreen(form.Handle, flags);

                    TaskBar.Show();
                }
                catch
                {
                    TaskBar.Show();
                }
            }
            else
            {
                form.Visible = visible;
            }
		}

		/// <summary>
		/// Closing is always cancelled so the cached form survives for reuse; if the form being
		/// closed is on top, Pop(1) reveals the previous one, which does nothing when only one
		/// entry is left. Any exception is swallowed.
		/// </summary>
		private void FormClosing(object sender, System.ComponentModel.CancelEventArgs args)
		{
			try
			{
				if (m_closingEvent != null)
					m_closingEvent(this, null);
				args.Cancel = true;
				if (sender == ActiveForm)
					Pop(1);
			}
			catch{}
		}
		public override string ToString()
		{
			// Reports the cache size, then lists the stacked types from top to bottom.
			string strForms = "There are " + List.Count.ToString() + " forms cached" + "\r\n";
			strForms += "Stack contents:";
			for (int i = m_stackList.Count - 1; i >= 0; i--)
			{
				strForms += "\r\n" + m_stackList[i];
			}
			return strForms;
		}
	}
}
