/*
 * Stores one named voice preset as floats edited in the inspector, grouped by header into pitch,
 * pitch shifting, attenuation, low-pass, compressor, volume ducking and reverb settings. It
 * defines no methods, so nothing here reads, checks or applies the values, and their units and
 * limits are whatever the consuming code expects.
 */
using UnityEngine.Scripting;
using UnityEngine;
using System.Runtime.CompilerServices;
using System;
using System.Net.NetworkInformation;
using UnityEngine.EventSystems;
using UnityEngine.XR;
using Valve.VR.InteractionSystem;
using Valve.VR;

public class VoiceProfile : MonoBehaviour
{
    public string profileName;
    [Header("Pitch")]
    public float pitch;
    [Header("PitchShift")]
    public float pitchPost;
    public float pitchFFT;
    public float pitchOverlap;
    public float pitchMax;

    [Header("Attenuation")]
    public float attenuation_volume;

    [Header("LowPass")]
    public float lowpass_cutoffFreq;
    public float lowpass_Resonance;


    [Header("Compressor")]
    public float compressor_threshold;
    public float compressor_attack;
    public float compressor_release;
    public float compressor_makeupgain;

    [Header("Duck Volume")]
    public float duckvolume_threshold;
    [Range(50, 1000)]
    public float duckvolume_ratio;
    public float duckvolume_attacktime;
    public float duckvolume_releasetime;
    public float duckvolume_makeupgain;
    public float duckvolume_knee;
    public float duckvolume_sidechainmix;

    [Header("Sfx Reverb")]
    public float sfxreverb_drylevel;
    public float sfxreverb_room;
    public float sfxreverb_roomhHF;
    public float sfxreverb_decaytime;
    public float sfxreverb_decayHFratio;
    public float sfxreverb_reflections;
    public float sfxreverb_reflectdelay;
    public float sfxreverb_reverb;
    public float sfxreverb_reverbDelay;
    public float sfxreverb_diffusion;
    public float sfxreverb_density;
    public float sfxreverb_HFReference;
    public float sfxreverb_roomLF;
    public float sfxreverb_LFReference;
}
