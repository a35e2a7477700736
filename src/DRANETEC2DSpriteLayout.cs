/*
 * Adapts the shared layout interface to a single UI2DSprite by passing alpha and depth straight to
 * the assigned sprite.
 */
using UnityEngine;

///////////////////////////////////////////////////////////////////////////////
/// \class DRANETEC2DSpriteLayout
/// 
/// \ingroup classes
/// 
/// \brief NGUI 2D sprite manager
///
/// \date Jul 21, 2016
///////////////////////////////////////////////////////////////////////////////
[RequireComponent (typeof (UI2DSprite))]
public class DRANETEC2DSpriteLayout : DRANETECLayoutBase {

	public UI2DSprite TargetSprite;

	public override void SetAlpha (float alpha_value)
	{
		TargetSprite.alpha = alpha_value;
		// Visibility follows alpha, so any alpha of zero or below marks the layout hidden.
		IsVisible = (alpha_value > 0.0f);
	}	

	public override void SetDepth(int depth_value) {
		TargetSprite.depth = depth_value;
	}

	public override float GetAlpha() {
		return TargetSprite.alpha;
	}

}
