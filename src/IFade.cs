/*
 * Exposes a single float property, Range, that can be both read and written.
 */
using UnityEngine;


public interface IFade {

	float Range {set; get;}

}
