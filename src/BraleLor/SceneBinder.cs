using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;

namespace BraleLor {
	/// <summary>
	/// Lets a scene file name only the program's own types and the ArrayList that a scene keeps
	/// its shapes and lights in, so that opening a file makes no object of any other type.
	/// </summary>
	internal sealed class SceneBinder : SerializationBinder {
		public override Type BindToType(string assemblyName, string typeName) {
			Assembly program = typeof(SceneBinder).Assembly;
			Type type = null;
			if(new AssemblyName(assemblyName).Name == program.GetName().Name) {
				type = program.GetType(typeName);
			} else if(typeName == typeof(ArrayList).FullName) {
				type = typeof(ArrayList);
			}
			if(type == null) {
				throw new SerializationException("A scene file cannot hold the type " + typeName);
			}
			return type;
		}
	}
}
