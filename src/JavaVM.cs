/*
 * Binds static extern methods to same-named entry points in the native library named jni. Each
 * returns an Int32, and only GetEnv takes an argument.
 */
using System;
using System.Runtime.InteropServices;

public class JavaVM
{
	[DllImport ("jni", EntryPoint = "DestroyJavaVM")]
	public static extern Int32 DestroyJavaVM();
	[DllImport ("jni", EntryPoint = "AttachCurrentThread")]
	public static extern Int32 AttachCurrentThread();
	[DllImport ("jni", EntryPoint = "DetachCurrentThread")]
	public static extern Int32 DetachCurrentThread();
	[DllImport ("jni", EntryPoint = "GetEnv")]
	public static extern Int32 GetEnv(Int32 version);
	[DllImport ("jni", EntryPoint = "AttachCurrentThreadAsDaemon")]
	public static extern Int32 AttachCurrentThreadAsDaemon();
}
