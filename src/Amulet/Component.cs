/*
 * Base for parts attached to a GameObject, which calls these hooks; Destroy clears the back
 * reference.
 */
namespace Amulet
{
	public abstract class Component : IRecyclable
	{
		public GameObject GameObject;
		
		public virtual void Init()
		{
			
		}
		public virtual void Update()
		{

		}
		public virtual void Reset(object source = null)
		{

		}
		public virtual void Destroy()
		{
			GameObject = null;
		}
	}
}
