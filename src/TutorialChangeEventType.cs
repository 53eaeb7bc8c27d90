/*
 * Subtype enum for tutorial change events with a single OFF value.
 */
using Belmera.Common.Events;

public enum TutorialChangeEventType
{ OFF }
