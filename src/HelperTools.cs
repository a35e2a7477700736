using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

/// <summary>
/// A Static Class Full of Random incomprehensible methods that helps with some couple of mundane
/// tasks.. they also keep the code cleaner should similar things be encountered in the future
/// </summary>
public class HelperTools {

	public static List<int> ActiveDebugLevels = new List<int>();

	/// <summary>
	/// A Generic takeover of GUID Generation from .Net Framework
	/// </summary>
	/// <returns>The GUID</returns>
	public static string CreateGUID(){

		return (System.Guid.NewGuid().ToString());
	}

	public enum LogLevel {
		PRODUCTION,
		ERROR,
		Debug,
		Info,
	}

	public enum ConsoleColor {
		WHITE,
	}

	public enum DebuggingTypeEnum {
		GnomeEngine,
		Hori,
	}

	public enum DebugLogLevel {
		LEVEL_0,
		LEVEL_1,
	}

	public enum DebugFilter {
		System,
		DebugMore,
	}

	/// Debug Log is not Directly Accessible from MiniJSON Use Pass In Common Mono Debug.log
	/// <summary>
	/// Debug logging hook; prints the information through the engine's log
	/// </summary>
	/// <param name="str">The Information to be logged</param>
	public static void DebugLog(string str, int level = 0){ 
		Debug.Log(str);
	}

	public static void DebugLog(string str, ConsoleColor color){
		DebugLog(str);
	}

	public static void DebugLog(string str, LogLevel level){
		DebugLog(str, (int)level);
	}

	public static void DebugLog(string str, DebugFilter filter){
		DebugLog(str, (int)filter);
	}


}
