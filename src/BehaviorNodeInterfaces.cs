// Categories of behaviour tree nodes; a node may belong to several.

public interface iReactorNode
{
}

public interface iTriggerNode
{
}

public interface iValueNode
{
}

public interface iRelayNode
{
}

public interface iObjectNode
{
}

public interface iHiddenNode
{
}

// A node whose hooks depend on its settings and are rebuilt on request.
public interface iDynamicHooks
{
	void RefreshHooks();
}
