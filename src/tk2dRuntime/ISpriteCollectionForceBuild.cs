using UnityEngine;

/// <summary>
/// Non public interface that is implemented by all tk2d items that need the SpriteCollection to be there.
/// This is a failsafe for some Unity edge case bugs.
/// </summary>
namespace tk2dRuntime
{
	public interface ISpriteCollectionForceBuild
	{
		/// <summary>
		/// Lets a caller find the implementers tied to one given collection.
		/// </summary>
		bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
		void ForceBuild(); 
	}
}
