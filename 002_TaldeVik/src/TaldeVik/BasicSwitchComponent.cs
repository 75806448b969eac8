/*
 * An abstract on/off component: Switch calls Deactivate when active and Activate otherwise, so
 * subclasses that override those two also toggle correctly.
 */
using UnityEngine;


namespace TaldeVik
{
	public abstract class BasicSwitchComponent : MonoBehaviour, ISwitchable
	{
		protected bool _isActive;

        public virtual bool IsActive { get { return this._isActive; } }

		public virtual void Activate()
		{
			this._isActive = true;
		}

		public virtual void Deactivate()
		{
			this._isActive = false;
		}

		public virtual void Switch()
		{
			if (this._isActive)
            {
                this.Deactivate();
            }
            else
            {
                this.Activate();
            }
		}
	}
}
