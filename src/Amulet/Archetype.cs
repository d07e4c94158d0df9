/*
 * Abstract factory base where subclasses supply Get and Create; Return throws unless overridden.
 */
using System;

namespace Amulet
{
	public abstract class Archetype<T>
	{
		public abstract T Get();
		protected abstract T Create();

		public virtual void Return(T obj)
		{
			throw new NotImplementedException();
		}

		public Type GetSpawnType()
		{
			return typeof(T);
		}
	}
}
