// Stand-in for LeanTween's LeanTweenType: the easing names the scripts pass to setEase.
public enum LeanTweenType
{
	notUsed,
	linear,
	easeOutQuad,
	easeInQuad,
	easeInCubic,
	easeOutCubic,
	easeOutQuart,
	easeInQuint,
	easeOutQuint,
	easeOutSine,
	easeInOutSine,
	easeInOutCirc,
	easeInBounce,
	easeOutBounce,
	easeInBack,
	easeOutBack,
	easeSpring,
	punch,
	easeShake,
	animationCurve,
}
