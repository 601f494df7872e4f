/*
 * Declares Configurator, a MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace Core.Json
{
	public class Configurator : MonoBehaviour
	{}
}
