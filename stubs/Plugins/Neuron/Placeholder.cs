// Stand-in placeholder of the Neuron plugin; its types land with their issue.
