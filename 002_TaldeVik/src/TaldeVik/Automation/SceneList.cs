/*
 * Marks a class with a list of scene names taken from the constructor's arguments; with no
 * arguments, SceneNames is an empty array.
 */
using System;

namespace TaldeVik.Automation
{
	/// <summary>
	/// This attribute is applied to test classes to specify which scenes they can be tested on.
	/// </summary>
	public class SceneList : Attribute
	{
		public string[] SceneNames { get; set; }
		public SceneList(params string[] sceneNames)
		{
			SceneNames = sceneNames;
		}
	}
}
