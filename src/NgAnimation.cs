/*
 * Static helpers that edit or read a legacy Animation component's clips by their position in its
 * enumeration order.
 */
using System.Linq;
using UnityEngine;

public class NgAnimation {
	public static AnimationClip SetAnimation(Animation tarAnimation, int tarIndex, AnimationClip srcClip ){
		int index = 0;
		// For example, with 5 clips and tarIndex 2, this holds 2 slots.
		AnimationClip[] lastClipArray = new AnimationClip[Mathf.Max( 0, tarAnimation.GetClipCount() - tarIndex - 1 )];

		foreach( AnimationState Ani in tarAnimation.Cast<AnimationState>().ToArray() ){
			if( tarIndex == index ){
				tarAnimation.RemoveClip( Ani.clip );
			}

			if( tarIndex < index ){
				lastClipArray[index - tarIndex - 1] = Ani.clip;
				tarAnimation.RemoveClip( Ani.clip );
			}
			index++;
		}
		
		tarAnimation.AddClip( srcClip , srcClip.name );
			
		for( int i = 0 ; i < lastClipArray.Length; i++ ){
			// Re-adding the saved clips after srcClip places them after it in the component's
			// order.
			tarAnimation.AddClip(lastClipArray[i],lastClipArray[i].name );
		}

		return srcClip;
	} 

	public static AnimationState GetAnimationByIndex( Animation anim ,int nIndex ){
		int nInt = 0 ;

		foreach( AnimationState aniState in anim){
			if( nInt == nIndex ){
				return aniState;
			}
			nInt ++ ;
		}
		// A negative nIndex, or one at or past the clip count, gives null.
		return null;
	}
}
