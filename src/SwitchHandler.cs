/*
 * What a Circuit raises when it is switched.
 */
public delegate void SwitchHandler();
