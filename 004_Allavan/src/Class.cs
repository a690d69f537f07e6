/*
 * Plain record for one class read from the mapping file and its paired method-name arrays.
 */
namespace Allavan
{
	internal struct Class
	{
		public string Name;

		public string Obfuscated_Name;

		public string Methods_Start;

		public string Method_End;

		public string[] Methods;

		public string[] Obfuscated_Methods;
	}
}
