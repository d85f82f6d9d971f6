// What AppModel.backgroundUpdate is raised as: no arguments.
public delegate void EventHandler();
