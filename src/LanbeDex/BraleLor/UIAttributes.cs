/*
 * Declares two empty marker attributes that tag properties as editable or only viewable. Also
 * declares a property-grid editor that picks a file through a modal open-file dialog.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace LanbeDex.BraleLor
{
	public class EditableAttribute : Attribute
	{
	}

	public class ViewableAttribute : Attribute
	{
	}

	public class SelectFilePropertyGridEditor : System.Drawing.Design.UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
	
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) 
		{
			IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
	

			// try & get editorService from the provided service-provider.
			if (editorService == null)
			{
				// With no editor service available, the edit returns null without showing the
				// dialog.
				return null;
			}

			OpenFileDialog ofd			= new OpenFileDialog();
			ofd.CheckFileExists			= true;
			ofd.RestoreDirectory		= true;
			ofd.Title					= "Select mesh file";
			ofd.Filter					= "Mesh files (*.d)|*.d|All files (*.*)|*.*";
			
			if (value != null && (value is string))
			{
				string		Path		= (string)value;
				// A rooted path opens the dialog in that path's folder; a relative one falls back
				// to the process's current directory.
				if (System.IO.Path.IsPathRooted(Path))
				{
					ofd.InitialDirectory		= System.IO.Path.GetDirectoryName(Path);
				}
				else
				{
					ofd.InitialDirectory		=	System.Environment.CurrentDirectory;
				}
			}

			try
			{
				if (ofd.ShowDialog() == DialogResult.OK)
				{
					return ofd.FileName;
				}
			}
			finally
			{
				// Disposed in finally, so the dialog is released even when ShowDialog throws.
				ofd.Dispose();
			}
			// On cancel the base editor is called, which returns the value unchanged.
			return base.EditValue (context, provider, value);
		}

	}
}
