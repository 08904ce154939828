/*
 * A Reference variant that fills itself from the binary format. Both parse methods pass a Context
 * to BinaryConfigReader, and Context stamps each decoded entity with this reference and registers
 * it with AddRef under its runtime type and id.
 */
using System;
using System.IO;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

[Serializable]
public class BinaryReference : Reference
{
	public override IOperation ParseTables(Stream stream)
	{
		return BinaryConfigReader.Read(stream, new Context(this), coroutineStarter);
	}

	public override void ParseTablesInRow(Stream stream)
	{
		BinaryConfigReader.ReadInRow(stream, new Context(this));
	}

	private class Context : BinaryConfigReader.IContext
	{
        private readonly BinaryReference _reference;

		public Context(BinaryReference reference)
		{
			_reference = reference;
		}

        public void OnNewEntityRef(EntityRef entityRef)
		{
			entityRef.reference = _reference;
			_reference.AddRef(entityRef.GetType(), entityRef, entityRef.id);
		}
	}
}
