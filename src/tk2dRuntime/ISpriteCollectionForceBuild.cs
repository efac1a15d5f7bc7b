using UnityEngine;

namespace tk2dRuntime
{
	/// <summary>
	/// Implementers report whether they depend on a given collection, so only those get rebuilt.
	/// </summary>
	public interface ISpriteCollectionForceBuild
	{
		/// <summary>
		/// Return true to force a rebuild of the sprite collection.
		/// </summary>
		bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);

		/// <summary>
		/// Force a build for the sprite collection
		/// </summary>
		void ForceBuild();
	}
}
