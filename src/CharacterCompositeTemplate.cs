/*
 * Models a named tree of template nodes and a flat list wrapper around such nodes. A node packs
 * its name and child array into a dictionary, and JsonFx serializes that dictionary to JSON,
 * including each child.
 */
using System.Collections.Generic;
using UnityEngine;

public class TemplateNode {
	public string name;
	public List<TemplateNode> nodes;

	public TemplateNode() {
		name = string.Empty;
		nodes = new List<TemplateNode>();
	}

	public TemplateNode(string name) : this() {
		this.name = name;
	}

	public TemplateNode(TemplateNode other) {
		this.name = other.name;
		// Only the list is new: the child nodes are the same objects as in the source, so a change
		// to a child shows up in both trees.
		this.nodes = new List<TemplateNode>(other.nodes);
	}
	
	public Dictionary<string,object> GetData(){
		return new Dictionary<string,object>(){{"name", name},{"nodes", nodes.ToArray()}};
	}
	
	public string ToJson(){
		Dictionary<string,object> data = GetData();
		string json= JsonFx.Json.JsonWriter.Serialize(data);
		return json;
	}
}

public class TemplateNodeList {
	public List<TemplateNode> nodes;

	public TemplateNodeList() {
		nodes = new List<TemplateNode>();
	}

	public TemplateNodeList(List<TemplateNode> _nodes)  : this() {
		nodes = _nodes;
	}

	public void Add(TemplateNode _node)	{
		nodes.Add(_node);
	}
}
