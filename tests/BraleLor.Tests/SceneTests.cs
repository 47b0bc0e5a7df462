/*
 * Drives the main window through its private handlers, as its tree, menus and property grid would,
 * and checks that the scene, the tree view, the title bar and the rendered bitmap stay in step.
 * Each test opens its own window on the default scene and disposes of it at the end.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanbeDex.BraleLor.Forms;
using LanbeDex.BraleLor.Primitives;
using LanbeDex.BraleLor.Raytracer;
using Xunit;

namespace LanbeDex.BraleLor.Tests
{
	public class SceneTests
	{
		[Fact]
		public void RemovingTheSelectedShapeOrLightAndAddingALightChangeSceneAndTree()
		{
			using (MainForm form = Program.Start())
			{
				Scene scene = Program.Get<Scene>(form, "m_scene");
				TreeView tree = Program.Get<TreeView>(form, "treeViewScene");
				// In the default scene the second root node holds the lights and the third the
				// shapes. The sphere is the first shape, and two shapes remain once it is removed.
				TreeNode lights = tree.Nodes[1], shapes = tree.Nodes[2];
				object sphere = scene.Shapes[0], light = scene.Lights[0];

				tree.SelectedNode = shapes.Nodes[0];
				Program.Call(form, "OnRemoveSceneObject", form, EventArgs.Empty);
				Assert.False(scene.Shapes.Contains(sphere));
				Assert.Equal("Checkerboard: ", shapes.Nodes[0].Text);
				Assert.Equal(2, shapes.Nodes.Count);
				// A trailing asterisk in the title marks unsaved changes.
				Assert.EndsWith(" *", form.Text);

				tree.SelectedNode = lights.Nodes[0];
				Program.Call(form, "OnRemoveSceneObject", form, EventArgs.Empty);
				Assert.False(scene.Lights.Contains(light));
				Assert.Equal(1, lights.Nodes.Count);

				Program.Call(form, "OnAddLight", form, EventArgs.Empty);
				Assert.Equal(2, scene.Lights.Count);
				Assert.Equal(2, lights.Nodes.Count);
				// Adding a light also selects its new node, and the node's tag carries the light
				// itself.
				Assert.Same(scene.Lights[1], ((SceneNodeInfo)tree.SelectedNode.Tag).Data);

				// Remove All asks first
				Program.OnDialog("MessageBoxForm", delegate(Form box) { Program.Press(box, "Yes"); });
				// The dialog handler is set up before this call because the confirmation box is
				// modal, so the call only returns once the timer has found the box and answered
				// it.
				Program.Call(form, "OnRemoveAllShapes", form, EventArgs.Empty);
				Assert.Equal(0, scene.NumShapes);
				Assert.Equal(0, shapes.Nodes.Count);
			}
		}

		[Fact]
		public void APropertyChangedInTheGridMarksTheSceneAndShowsInTreeAndRender()
		{
			using (MainForm form = Program.Start())
			{
				Program.ChooseSmallImage(form);
				Program.Render(form);
				Color before = Program.Get<Bitmap>(form, "bmp").GetPixel(200, 154);

				TreeView tree = Program.Get<TreeView>(form, "treeViewScene");
				PropertyGrid grid = Program.Get<PropertyGrid>(form, "sceneProperties");
				tree.SelectedNode = tree.Nodes[2].Nodes[0];
				Sphere sphere = Assert.IsType<Sphere>(grid.SelectedObject);

				// The values are set through the type descriptor, as the grid sets them, so the
				// change handler is then called by hand.
				TypeDescriptor.GetProperties(sphere)["Radius"].SetValue(sphere, 1.5f);
				TypeDescriptor.GetProperties(sphere)["Name"].SetValue(sphere, "Ball");
				Program.Call(form, "OnSceneObjectPropertyChanged", grid, null);
				Assert.Equal("BraleLor - Untitled Scene *", form.Text);

				// The tree's text follows a rename only once the grid loses focus.
				Program.Call(form, "OnScenePropertyLeaveFocus", grid, EventArgs.Empty);
				Assert.Equal("Sphere: Ball", tree.Nodes[2].Nodes[0].Text);

				// Right of the sphere: background before, the larger sphere now
				Program.Render(form);
				Color after = Program.Get<Bitmap>(form, "bmp").GetPixel(200, 154);
				Assert.NotEqual(before, after);
				Assert.True(after.B > after.R, after.ToString());
			}
		}
	}
}
