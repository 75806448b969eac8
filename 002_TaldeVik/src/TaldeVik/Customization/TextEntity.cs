/*
 * Applies a received colour, font or string to the required Text component. Errors are swallowed,
 * so a value that can't be applied changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.Customization
{
	[RequireComponent(typeof(Text))]
	public class TextEntity : MonoEntity, IReceiver<Color>, IReceiver<Font>, IReceiver<string>
	{

		private void Awake()
		{	
		}
        /// <summary>
        /// Recieves the color and sets the Text component's color
        /// </summary>
        /// <param name="item">Color.</param>
		public void Receive (Color item)
		{
			try
			{
				GetComponent<Text>().color = item;
			}catch{}
		}


        /// <summary>
        /// Recieves the Fontand sets the Text component's Font
        /// </summary>
        /// <param name="item">Font.</param>
		public void Receive (Font item)
		{
            if (item != null)
            {
                try
                {
                    GetComponent<Text>().font = item;
                }
                catch { }
            }
		}

        /// <summary>
        /// Receives the specified item.
        /// </summary>
        /// <param name="item">Item.</param>
		public void Receive (string item)
		{
			Text thisText;
			
			//Security so it doesnt try to set anything in a state where its impossible
			try
			{
				thisText = GetComponent<Text>();
			}catch{ return;}


			if(item != null)
			{
				int fontSize;
				//sets 'fontSize' to the int if int.TryParse returns true
				if(int.TryParse(item, out fontSize))
				{
					thisText.fontSize = fontSize;
				}
				else
				{
					thisText.text = item;
				}
			}
		}
	}
}
