/*
 * Saves an object graph to a file and loads it back with BinaryFormatter. Both directions set a
 * Mono environment variable first and use a binder that resolves every type name against the
 * running assembly.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;


public class EasySerializer
{
	public static void SerializeObjectToFile(object serializableObject, string filePath)
	{
		SetEnvironmentVariables();
		Stream stream = File.Open(filePath, FileMode.Create);
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		binaryFormatter.Binder = new VersionDeserializationBinder();
		binaryFormatter.Serialize(stream, serializableObject);
		stream.Close();
	}
	
	public static object DeserializeObjectFromFile(string filePath)
	{
		// A missing file yields null instead of an exception. The catch below covers a file that
		// disappears before opening.
		if(!File.Exists(filePath)) return null;
		
		SetEnvironmentVariables();
		Stream stream = null;
		try {
			stream = File.Open(filePath, FileMode.Open);
		} catch(System.IO.FileNotFoundException) {
			return null;
		}
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		binaryFormatter.Binder = new VersionDeserializationBinder();
		object obj;
		try {
			obj = binaryFormatter.Deserialize(stream);
		} finally {
			stream.Close();
		}
		return obj;
	}
	
#region PRIVATE
	
	private static void SetEnvironmentVariables()
	{
		// Some minor changes to give better deserialization results
		Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
	}

#endregion
	
}
public sealed class VersionDeserializationBinder : SerializationBinder 
{
	/// <summary>
	/// If either name is empty, this returns null and leaves the choice to the formatter.
	/// </summary>
	public override Type BindToType(string assemblyName, string typeName) 
	{
		if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName)) 
		{
			Type typeToDeserialize = null;
			// The stored assembly name is discarded, so types are looked up only in the executing
			// assembly. A name not found there makes Type.GetType return null.
			assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;
			// The following line of code returns the type.
			typeToDeserialize = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
			return typeToDeserialize;
		}
		return null;
	}
}
