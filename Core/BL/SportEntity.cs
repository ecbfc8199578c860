/*
 * SportEntity is the base for sport entities, with an id, three ordering fields, a name, a parent
 * link and a deleted flag. Only Name raises PropertyChanged, and only when the new value differs
 * from the old one. The handler field is NonSerialized, so subscribers are not written out with
 * the entity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Core.BL
{
    [Serializable]
    public abstract class SportEntity : INotifyPropertyChanged
    {
		[NonSerialized]
		private PropertyChangedEventHandler _property_changed;
		public long Id { get; set; }
        public long Order { get; set; }
        public long Popularity { get; set; }
        /// <summary>
        /// Sorting methods such as SportType.SortSports fill this with the entity's 0-based
        /// position.
        /// </summary>
        public long LocalOrder { get; set; }
        protected string name;
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value) {
					name = value;
					RaisePropertyChanged ("Name");
				}
            }
        }

        public SportEntity Parent { get; set; }
        public bool IsDeleted { get; set; }

        public SportEntity(long id = 0, SportEntity parent = null)
        {
            Id = id;
            Parent = parent;
        }

        public override string ToString()
        {
            return Name;
        }

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// The loop combines the handler with the delegate it read and stores the result
				// only if the field still holds that delegate. If another thread changed the field
				// first, CompareExchange returns the newer value and the loop retries with it, so
				// neither subscription is lost.
				PropertyChangedEventHandler capturedHandler = this._property_changed;
				PropertyChangedEventHandler currentHandler;
				do
				{
					currentHandler = capturedHandler;
					PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(currentHandler, value);
					capturedHandler = System.Threading.Interlocked.CompareExchange(ref this._property_changed, newHandler, currentHandler);
				}
				while (capturedHandler != currentHandler);
			}
			remove
			{
				PropertyChangedEventHandler capturedHandler = this._property_changed;
				PropertyChangedEventHandler currentHandler;
				do
				{
					currentHandler = capturedHandler;
					// Delegate.Remove returns null once the last handler is gone, which clears the
					// field.
					PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(currentHandler, value);
					capturedHandler = System.Threading.Interlocked.CompareExchange(ref this._property_changed, newHandler, currentHandler);
				}
				while (capturedHandler != currentHandler);
			}
		}

		private void RaisePropertyChanged(string prop)
		{
			PropertyChangedEventHandler changed = this._property_changed;
			// Null, empty or whitespace property names raise nothing.
			if (changed != null && !string.IsNullOrWhiteSpace(prop))
			{
				this._property_changed(this, new PropertyChangedEventArgs(prop));
			}
		}
	}
}
