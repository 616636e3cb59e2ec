// A HUD icon is a GUIVisual: the name stands for that one type, so List<HUDIcon> is
// List<GUIVisual> and HUDIcon.WriteDigits is GUIVisual.WriteDigits.
global using HUDIcon = GUIVisual;
