namespace LanbeDex.BraleLor
{
	/// <summary>
	/// SceneObjectType indicates the function of a particular node in the scene graph 
	/// </summary>
	public enum SceneObjectType
	{
		/// <summary>
		/// Light is fixed at zero; the others take the following values in order.
		/// </summary>
		Light = 0,
		Camera,
		Primitive,
		Component
	}
}
