/*
 * Lists the kinds of cutscene step, grouped by subject such as fading, text, camera, objects,
 * player, particles, sound, music and level loading.
 */
using UnityEngine;

/// <summary>
/// Members take implicit values from zero in declaration order, so inserting one shifts every later
/// value.
/// </summary>
public enum CutsceneCommandType
{
	Wait,
	
	FadeOut,
	FadeIn,

	Text,
	TextBarDisplay,
	TextBarHide,
	TextWorld,
	
	CameraFocus,
	CameraShake,
	
	ObjectActivate,
	ObjectDisable,
	ObjectEnable,
	ObjectDestroy,
	ObjectToggleComponent,
	
	PlayerSetState,
	PlayerAnimate,
	PlayerFacialExpression,
	PlayerAddItem,
	PlayerWarp,
	
	ParticleEmit,
	ParticleBurst,
	ParticlePause,
	ParticleUnpause,
	
	SoundPlay,
	
	MusicReset,
	MusicFadeTo,
	
	LoadLevel,
	LoadLevelAsync,
	
	PlayerGivePage,
	
	UnlockAch,
}
