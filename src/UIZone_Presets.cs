/*
 * Subclass of UIDropDownZone that adds no members of its own.
 */
using Dynamite3D.RealIvy;

public class UIZone_Presets : UIDropDownZone
{

}
