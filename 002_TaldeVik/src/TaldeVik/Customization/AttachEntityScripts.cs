/*
 * Adds entity components to every scene object that has a matching Unity component, so that text,
 * renderers, images and mesh filters can receive customization values. Attach scans the scene with
 * FindObjectsOfType and adds a component only where none exists yet, so calling it again adds no
 * duplicates.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.Customization
{
	public class AttachEntityScripts
	{
		/// <summary>
		/// Attaches all entities. Using this could greatly effect performance.
		/// </summary>
		public static void AttachAllEntities ()
		{
			Attach<TextEntity, UnityEngine.UI.Text>();
			Attach<RendererEntity, Renderer>();
			Attach<ImageEntity, Image>();
			Attach<MeshFilterEntity,MeshFilter>();
		}
		
		public static void Attach<TAttaching,TFinding>() where TAttaching:Component where TFinding:Component
		{
			TFinding[] objects = GameObject.FindObjectsOfType<TFinding>();
			
			foreach (TFinding obj in objects) {
				TAttaching existingComp = obj.GetComponent<TAttaching>();
				
				if(existingComp == null)
				{
					obj.gameObject.AddComponent<TAttaching>();
				}
			}
		}
	}
}
