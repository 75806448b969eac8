/*
 * On Start, wraps the serialized strings in a demo list builder and fires the refresh signal with
 * it so the scroll list is rebuilt.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TaldeVik.UI.Demo
{
	public class DemoScroll : MonoBehaviour
	{
		[SerializeField] List<string> data;
		[Inject] RefreshScrollListSignal refreshScrollListSignal;
		[Inject] DemoListBuilder.Factory builderFactory;
        
		void Start()
		{
			Refresh();
		}

		void Refresh()
		{
			refreshScrollListSignal.Fire(builderFactory.Create(data));
		}
	}
}
